namespace RennoVia.Controls.TalnelorTreeView
{
	/// <summary>
	/// Parts of a drawn node, from left to right. Each value is the index of its offset in
	/// TalnelorTreeView.regions, so the order must follow the ascending X of those offsets.
	/// </summary>
	public enum NodeRegion
	{
		NR_EXPAND_COLLAPSE	= 0,
		NR_CHECKBOX			= 1,
		NR_PICTURE			= 2,
		NR_TEXT				= 3
	}
}
