/*
 * Selects ALL, LOCAL or REMOTE bundles; ALL is zero and the default.
 */
namespace Engine {
	public enum IncludedBundles {
		ALL,
		LOCAL,
		REMOTE,
	}
}
