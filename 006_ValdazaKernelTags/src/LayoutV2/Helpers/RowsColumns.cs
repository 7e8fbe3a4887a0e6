namespace Valdaza.Kernel.Tags.LayoutV2.Helpers {
	public sealed class RowsColumns {
		/// <summary>
		/// Available columns.
		/// </summary>
		public readonly int Columns;
		/// <summary>
		/// Available rows.
		/// </summary>
		public readonly int Rows;

		/// <summary>
		/// Values are stored as given, without range checks.
		/// </summary>
		public RowsColumns(int columns, int rows) {
			Columns = columns;
			Rows = rows;
		}
	}
}
