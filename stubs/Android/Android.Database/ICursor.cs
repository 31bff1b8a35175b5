// Stand-in for android.database.Cursor: rows of a query, read column by column at the position.
namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }

        int Position { get; }

        bool MoveToFirst();

        bool MoveToNext();

        bool IsNull(int columnIndex);

        string GetString(int columnIndex);

        long GetLong(int columnIndex);

        int GetInt(int columnIndex);

        byte[] GetBlob(int columnIndex);

        void Close();
    }
}
