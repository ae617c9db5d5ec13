/// <summary>
/// Change of Mat Do event points: the delta and the new balance. Same change/remain pair as
/// NganPhieu_Change.
/// </summary>
public class MatDoPointChange : NganPhieu_Change
{
}
