// Stand-in for the packages the scripts only import (TigerForge, AC, LoadLocalhostImageLib): one type each, so each `using` compiles.
namespace TigerForge
{
	public static class TigerForgeMarker
	{
	}
}

namespace AC
{
	public static class ACMarker
	{
	}
}

namespace LoadLocalhostImageLib
{
	public static class LoadLocalhostImageLibMarker
	{
	}
}
