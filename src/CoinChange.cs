/// <summary>
/// Change of coin (KNB) in a server answer: the delta and the new balance. A negative remain
/// means the answer carries only the delta (see UserScript.SetCoinChange). Same change/remain
/// pair as NganPhieu_Change.
/// </summary>
public class CoinChange : NganPhieu_Change
{
}
