// Stand-in for the OPS.AntiCheat package: the [ProtectField] attribute and the namespaces the scripts import.
namespace OPS.AntiCheat.Attribute
{
	// Marks a field the package would keep obfuscated in memory; here the field stays a plain field.
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class ProtectFieldAttribute : System.Attribute
	{
	}
}

namespace OPS.AntiCheat.Field
{
	// Only imported by the scripts; this type lets the namespace exist.
	public static class ProtectedFields
	{
	}
}

namespace OPS.AntiCheat.Detector
{
	// Only imported by the scripts; this type lets the namespace exist.
	public static class Detectors
	{
	}
}
