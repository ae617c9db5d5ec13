/// <summary>
/// Purchasable pack kind: KNB or Ngan Phieu, through Gosu, the App Store or Google Play.
/// </summary>
public enum VLPaymentMethod
{
    KnbGosu,
    KnbApple,
    KnbGG,
    NganPhieuGosu,
    NganPhieuApple,
    NganPhieuGG
}
