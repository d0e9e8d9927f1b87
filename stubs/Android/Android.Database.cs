// Stand-in for Android: Android.Database, only the members the app calls.
namespace Android.Database;

public interface ICursor : global::Android.Runtime.IJavaObject, IDisposable
{
    int GetColumnIndex(string columnName);
    string GetString(int columnIndex);
    bool MoveToFirst();
}
/// <summary>A cursor over one row of named string columns.</summary>
public sealed class RowCursor : global::Java.Lang.Object, ICursor
{
    readonly List<KeyValuePair<string, string>> row;
    public RowCursor(Dictionary<string, string> row) { this.row = row.ToList(); }
    public int GetColumnIndex(string columnName) => row.FindIndex(c => c.Key == columnName);
    public string GetString(int columnIndex) => row[columnIndex].Value;
    public bool MoveToFirst() => true;
}
public class DataSetObserver : global::Java.Lang.Object
{
    readonly Action changed;
    public DataSetObserver() { }
    internal DataSetObserver(Action changed) { this.changed = changed; }
    public virtual void OnChanged() => changed?.Invoke();
}
