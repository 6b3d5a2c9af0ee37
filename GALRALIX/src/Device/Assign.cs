/*
 * Three-state internal enum; Undefined is 0, so default(Assign) is Undefined.
 */
namespace GALRALIX.Device
{
	internal enum Assign
	{
		Undefined,
		Finished,
		Pending
	}
}
