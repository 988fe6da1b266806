namespace Quatetec.Toolkit
{
	/// <summary>
	/// An object that is handed the cache it was loaded from.
	/// </summary>
	public interface ICacheable
	{
		ICache Cache { get; set; }
	}
}
