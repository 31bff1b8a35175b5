using System;
using System.Data.SQLite;
using System.Net.WebSockets;
using System.Security.Cryptography;
using VFS;
using WqUtilities;
using BCLib.Joveblue;
using WUL.Core;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Contract for one notes-database reader. The NotesDB9 type below implements it together with
    /// NotesDB.
    /// </summary>
    public interface INotesDB : IDisposable
    {
        /// <summary>
        /// Must be called before any other member. The meaning of the returned int is set by the
        /// implementation.
        /// </summary>
        int Init();

        Backup GetNotesBackup();
        IVfsDir GetServiceFile();
        IVfsDir GetServiceFile(string uniqueid);
        /// <summary>
        /// Builds a note body for noteObj under newChildPath.
        /// </summary>
        NoteBodyObj RecoveryNote(NoteObj noteObj, string newChildPath);
    }


    /// <summary>
    /// Shared base for the notes readers. Dispose does nothing here, so holds no resources of its
    /// own.
    /// </summary>
    public class NotesDB : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
