namespace tallenor
{
	/// <summary>
	/// sort order of a data grid column (TalleNorDatagridColHeader.SortOrder: 0 unsorted, 1 ascending, 2 descending)
	/// </summary>
	public enum SortDirection
	{
		/// <summary>
		/// Unsorted is 0 and has no named member.
		/// </summary>
		ascending = 1,
		descending = 2
	}
}
