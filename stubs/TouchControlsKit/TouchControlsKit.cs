// Stand-in for the TouchControlsKit asset: only the namespace that BrickShooter.Builder.LevelBuilderInput names.
namespace TouchControlsKit
{
    /// <summary>
    /// Marker only: C# has no namespace without a type, and no caller uses this kit's types.
    /// </summary>
    internal class NamespaceMarker
    {
    }
}
