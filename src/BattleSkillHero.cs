/*
 * Holds the tuning values for one skill effect, such as the sprite or spine choice, scale, speed,
 * delay, start position, effect count and angle. It converts between that plain form and a
 * subclass that adds an end position and a move flag. The two copy methods go in opposite
 * directions and copy the shared fields one by one.
 */
using System;
using System.Collections.Generic;
public class BattleSkillDetail
{
    /// <summary>
    /// Defaults are scale 1, speed 0.08 and one effect at angle 0, with an empty list so items can
    /// be added without a null check. spineName stays null, and randomAngle and randomRange stay
    /// false and 0.
    /// </summary>
    public BattleSkillDetail()
    {
        scale = 1;
        speed = 0.08f;
        timeDelay = 0;
        uSpine = false;
        posStartX = 0;
        posStartY = 0;
        numOfEffect = 1;
        angleOfEffect = 0;
        isDown = false;
        listItemUChange = new List<string>();

    }
    public bool uSpine { get; set; }
    public string spineName { get; set; }
    public List<string> listItemUChange { get; set; }
    public double scale { get; set; }
    public double speed { get; set; }
    public double timeDelay { get; set; }
    public double posStartX { get; set; }

    public double posStartY { get; set; }
    
    public int numOfEffect { get; set; }

    public int angleOfEffect { get; set; }
    public bool randomAngle { get; set; }
    public int randomRange { get; set; }
    public bool isDown { get; set; }

    /// <summary>
    /// Copies each field into a new BattleSkillAutoPos and starts the end position at (0, 0), while
    /// move stays false. The list is assigned by reference, so a change to it shows in both
    /// objects.
    /// </summary>
    public BattleSkillAutoPos Convert()
    {
        BattleSkillAutoPos s = new BattleSkillAutoPos();
        s.uSpine = this.uSpine;
        s.spineName = this.spineName;
        s.listItemUChange = this.listItemUChange;
        s.scale = this.scale;
        s.speed = this.speed;
        s.timeDelay = this.timeDelay;
        s.posStartX = this.posStartX;
        s.posStartY = this.posStartY;
        s.posEndX = 0;
        s.posEndY = 0;
        s.numOfEffect = this.numOfEffect;
        s.angleOfEffect = this.angleOfEffect;
        s.randomAngle = this.randomAngle;
        s.randomRange = this.randomRange;
        s.isDown = this.isDown;
        return s;
    }
}
public class BattleSkillAutoPos : BattleSkillDetail
{
    public BattleSkillAutoPos()
    {
    }
    public double posEndX { get; set; }

    public double posEndY { get; set; }
    public bool move { get; set; }
    /// <summary>
    /// The reverse of Convert: posEndX, posEndY and move are dropped, and the list is again shared
    /// rather than copied.
    /// </summary>
    public BattleSkillDetail Converts()
    {
        BattleSkillDetail s = new BattleSkillDetail();
        s.uSpine = this.uSpine;
        s.spineName = this.spineName;
        s.listItemUChange = this.listItemUChange;
        s.scale = this.scale;
        s.speed = this.speed;
        s.timeDelay = this.timeDelay;
        s.posStartX = this.posStartX;
        s.posStartY = this.posStartY;
        s.numOfEffect = this.numOfEffect;
        s.angleOfEffect = this.angleOfEffect;
        s.randomAngle = this.randomAngle;
        s.randomRange = this.randomRange;
        s.isDown = this.isDown;
        return s;
    }
}
