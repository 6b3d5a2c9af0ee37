namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// The services of the data model. The first seven follow the services of the resource part in
	/// the same order; the upper-case names are the spellings the main program uses for the same
	/// services. Cryptor.SetService hands the number to the cipher library.
	/// </summary>
	public enum ServiceEnumDM
	{
		Undefined,
		Cell,
		Cell_View,
		Pda,
		Sim,
		CI,
		Device,
		REAL,
		SAFE,
		OTHER,
		ServicesBase,
		ZipFormat,
		CryzipFormat,

		None = Undefined,
		ALL_CELL = Cell,
		VIEWER = Cell_View,
		PDA = Pda,
		SIM = Sim,
		/// <summary>
		/// Files of the ".cse" extension, the one of the Sim service.
		/// </summary>
		CellExport = Sim,
		DEVICE = Device
	}
}
