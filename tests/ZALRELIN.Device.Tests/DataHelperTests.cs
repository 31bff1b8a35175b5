using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Tests
{
    public class DataHelperTests
    {
        public class Row
        {
            public int id;
            public string Name;
            public bool flag;
            public DataItemState state;
            public DateTime when;
            public string missing = "kept";
        }

        public class Entry
        {
            public int id;
            public string name;
        }

        [Fact]
        public void SqliteHelperMapsRowsAndWritesRecords()
        {
            using (TestDb db = new TestDb())
            {
                string path = db.Path("data.db");
                using (SqliteHelper helper = new SqliteHelper(path))
                {
                    Assert.False(File.Exists(path));
                    Assert.False(helper.TableExists("t"));
                    Assert.Equal(2, helper.ExecuteNonQuery(new[]
                    {
                        "create table t (id integer, name text, flag integer, state integer, missing text)",
                        "insert into nowhere values (1)",
                        "insert into t values (1, 'one', 1, 16, null), (2, null, 0, 4, 'x')"
                    }));
                    Assert.True(helper.TableExists("t"));

                    Row[] rows = helper.ExecuteDataList<Row>("select id, name, flag, state, missing, '2020-05-01 12:00:00' as [when] from t order by id").ToArray();
                    Assert.Equal("one", rows[0].Name);
                    Assert.True(rows[0].flag);
                    Assert.Equal(DataItemState.Modified, rows[0].state);
                    Assert.Equal("kept", rows[0].missing);
                    Assert.Equal(new DateTime(2020, 5, 1, 12, 0, 0), rows[1].when);
                    Assert.Null(helper.ExecuteDataItem<Row>("select id from t where id = @id", new SQLiteParameter("@id", 9)));
                    Assert.Equal(0, helper.ExecuteIntScalar("select max(id) from t where id > 5"));
                    Assert.Null(helper.ExecuteDataTable("select * from nowhere"));
                    Assert.Throws<SQLiteException>(() => helper.ExecuteIntScalar("select * from nowhere"));

                    Entry added = new Entry { id = 3, name = "three" };
                    Assert.Equal(1, helper.UpdateTableByDataItem("t", DataItemState.Added, null, added));
                    Entry changed = new Entry { id = 3, name = "drei" };
                    Assert.Equal(1, helper.UpdateTableByDataItem("t", DataItemState.Modified, added, changed));
                    Assert.Equal("drei", helper.ExecuteStringScalar("select name from t where id = 3"));
                    Assert.Equal(0, helper.UpdateTableByDataItem("t", DataItemState.Modified, changed, changed));
                    Assert.Equal(1, helper.UpdateTableByDataItem("t", DataItemState.Deleted, null, changed));
                    Assert.Equal(3L, helper.GetLastInsertRowId());

                    DataRow row = helper.ExecuteDataTable("select id, name from t where id = 2").Rows[0];
                    Assert.Equal(string.Empty, row.SafeGetStr("name"));
                    Assert.Equal(string.Empty, row.SafeGetStr("nothing"));
                    Assert.Equal(2, row.SafeGetInt("id"));
                }
            }
        }

        class Record : DataRecord
        {
            public string text;
        }

        class Item : DataItem<Record>
        {
        }

        [Fact]
        public void DataItemsTrackTheirChangeInTheirList()
        {
            DataItemList<Item, Item> list = new DataItemList<Item, Item>();
            int changes = 0;
            list.ItemChanged += (sender, e) => changes++;

            Item loaded = new Item();
            loaded.Record.text = "loaded";
            list.ListAdd(loaded);
            loaded.AcceptChanges();
            Item added = new Item();
            list.Add(added);
            Assert.Equal(DataItemState.Unchanged, loaded.ItemState);
            Assert.Equal(DataItemState.Added, added.ItemState);
            Assert.Equal(new[] { added }, list.GetChanges());

            loaded.Record.text = "edited";
            loaded.SetModified();
            loaded.RejectChanges();
            Assert.Equal("loaded", loaded.Record.text);
            Assert.Equal(DataItemState.Unchanged, loaded.ItemState);

            added.Delete();
            Assert.Equal(DataItemState.Detached, added.ItemState);
            list.Remove(loaded);
            Assert.Equal(DataItemState.Deleted, loaded.ItemState);
            Assert.Single(list);
            list.AcceptChanges();
            Assert.Empty(list);
            Assert.Equal(5, changes);
        }
    }
}
