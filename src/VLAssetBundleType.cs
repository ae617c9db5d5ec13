/// <summary>
/// Kind of asset bundle, which is also its folder under the bundle address.
/// </summary>
public enum VLAssetBundleType
{
    Character,
    EffectSkill,
    Map
}
