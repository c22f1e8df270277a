namespace Tunnel;

/// <summary>
/// The long frill that tunnel lizards wear when MMF is off; it takes 8 sprites.
/// </summary>
public class LongFrill : LizardCosmetics.Template
{
    public LongFrill(LizardGraphics lGraphics) : base(lGraphics)
    {
        numberOfSprites = 8;
    }
}
