/// <summary>
/// Serializable cave progress: not visited, visited, then completed.
/// </summary>
[System.Serializable]
public enum ECaveState {
	NotVisited,
	Visited,
	Completed
}
