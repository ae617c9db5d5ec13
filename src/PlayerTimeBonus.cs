using UnityEngine;

/// <summary>
/// Timed bonuses from used items. exp, silver and lucky count down from the moment they arrive;
/// exp_skill carries its remaining milliseconds as text.
/// </summary>
public class PlayerTimeBonus
{
    public TimeBonus exp { get; set; }

    public TimeBonus silver { get; set; }

    public TimeBonus lucky { get; set; }

    public SkillExpBonus exp_skill { get; set; }

    public class TimeBonus
    {
        private float receivedAt = Time.realtimeSinceStartup;

        /// <summary>
        /// Multiplier shown in front of the bonus name, e.g. 2 for double exp.
        /// </summary>
        public double rate { get; set; }

        /// <summary>
        /// Milliseconds left when the server sent the bonus.
        /// </summary>
        public long time_remain { get; set; }

        public System.TimeSpan timeRemain
        {
            get
            {
                double left = time_remain - (Time.realtimeSinceStartup - receivedAt) * 1000d;
                return left > 0 ? System.TimeSpan.FromMilliseconds(left) : System.TimeSpan.Zero;
            }
        }

        public bool hasBonus
        {
            get { return timeRemain > System.TimeSpan.Zero; }
        }
    }

    public class SkillExpBonus
    {
        public double rate { get; set; }

        public string time_remain { get; set; }
    }
}
