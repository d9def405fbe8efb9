/// <summary>
/// Download state of a photo. None is the default of a new entry: not loaded and not loading.
/// </summary>
public enum PhotoDownloadStatus
{
	None,
	InProgress,
	Downloaded
}
