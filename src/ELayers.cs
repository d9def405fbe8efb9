/// <summary>
/// Render layers set on objects by number.
/// </summary>
public enum ELayers
{
	Particle12 = 12
}
