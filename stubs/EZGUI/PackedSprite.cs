// Stand-in for the EZ GUI plug-in's PackedSprite (a sprite drawn from a packed atlas).
/// <summary>
/// A sprite drawn from an atlas; here only its colour and hidden flag (SpriteRoot).
/// </summary>
public class PackedSprite : SpriteRoot
{
}
