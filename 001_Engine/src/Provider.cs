

/*
 * Declares the two Provider keys, Name and GameID; Name is zero and the default.
 */
namespace Engine
{
	public enum Provider {
			Name,
			GameID,
	}
}
