using System;
using System.IO;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// A temp folder for one test, removed by Dispose, with small SQLite files built in it.
    /// </summary>
    public sealed class TestDb : IDisposable
    {
        public readonly string Folder;

        public TestDb()
            : this(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zdb-" + Guid.NewGuid().ToString("N")))
        {
        }

        /// <summary>
        /// Builds the files in folder, made when missing.
        /// </summary>
        public TestDb(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(Folder);
        }

        public string Path(string name)
        {
            return System.IO.Path.Combine(Folder, name);
        }

        /// <summary>
        /// Builds the file from the statements; one that fails throws.
        /// </summary>
        public string Create(string name, params string[] sqls)
        {
            string path = Path(name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            using (SqliteHelper helper = new SqliteHelper(path))
            {
                foreach (string sql in sqls)
                {
                    helper.ExecuteNonQuery(sql);
                }
            }
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
