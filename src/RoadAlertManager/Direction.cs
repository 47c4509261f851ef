namespace RoadAlertManager
{
	/// <summary>
	/// The way BMapEditor shifts the dots, or the side where it inserts or deletes a column.
	/// </summary>
	internal enum Direction
	{
		Up,
		Down,
		Left,
		Right
	}
}
