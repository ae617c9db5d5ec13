/*
 * Holds display settings for a skill's animation groups and converts their numbers between stored
 * and in-game scale. ConvertToSave multiplies durationStart and each group's scale, speed, delay
 * and start position by scaleUp. ConvertToUseInGame divides them back.
 */
using UnityEngine;

public class BattleSkillDisplayDetail
{
    /// <summary>
    /// Factor for both conversions; for example, durationStart 0.47 is saved as 470 and read back
    /// as 0.47.
    /// </summary>
    private int scaleUp = 1000;

    public string id { get; set; }
    public string monphai { get; set; }
    public string tenskill { get; set; }
    public int indexAnimationDisplay { get; set; }
    public BattleSkillDetail khoidong { get; set; }
    public BattleSkillAutoPos tangtoc { get; set; }
    public BattleSkillDetail vedich { get; set; }
    public BattleSkillDetail nangcao { get; set; }

    public double durationStart { get; set; }
    public double timeWaitSound { get; set; }
    public string sound { get; set; }

    public BattleSkillDisplayDetail()
    {
        monphai = string.Empty;
        indexAnimationDisplay = -1;
        durationStart = .47f;
        timeWaitSound = 0f;
    }

    /// <summary>
    /// Each call scales again, so the two methods must alternate; two saves in a row would multiply
    /// the values by a million.
    /// </summary>
    public void ConvertToSave()
    {
        durationStart *= scaleUp;
        UpValueGroup(khoidong);
        UpValueGroup(tangtoc);
        UpValueGroup(vedich);
        UpValueGroup(nangcao);

    }

    private void UpValueGroup(BattleSkillDetail skillDetail)
    {
        skillDetail.scale *= scaleUp;
        skillDetail.speed *= scaleUp;
        skillDetail.timeDelay *= scaleUp;
        skillDetail.posStartX *= scaleUp;
        skillDetail.posStartY *= scaleUp;
    }

    public void ConvertToUseInGame()
    {
        durationStart /= scaleUp;
        DownValueGroup(khoidong);
        DownValueGroup(tangtoc);
        DownValueGroup(vedich);
        DownValueGroup(nangcao);
    }

    private void DownValueGroup(BattleSkillDetail skillDetail)
    {
        skillDetail.scale /= scaleUp;
        skillDetail.speed /= scaleUp;
        skillDetail.timeDelay /= scaleUp;
        skillDetail.posStartX /= scaleUp;
        skillDetail.posStartY /= scaleUp;
    }
}
