/// <summary>
/// Contract for config tables that load from an asset path and can be cleared.
/// </summary>
public interface ISGConfigDataTable
{
    // Load data from asset path.
    void LoadFromAssetPath(string path);

    // Clear data.
    void Clear();
}
