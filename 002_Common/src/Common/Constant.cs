/*
 * Gathers shared compile-time values: a version string, a ready time and a cache name.
 */
namespace Common {
	public sealed class Constant {
		public const string Number = "1.2.1";

		public const float ReadyTime = 3f;

		public const string CacheName = "__THE_CROODS_GAME__";
	}
}
