/*
 * The shape of the battle log that BattleSimulator serializes to JSON: the two players with their
 * characters and skills, the ordered sleep and attack actions, and the ids of the winner and
 * loser.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimulatedLog
{
    public List<SimulatedLogPlayer> players;
    /// <summary>
    /// Assigned when the simulation ends; it stays null until then.
    /// </summary>
    public List<BattleSimulatedAction> action;
    public string winner;
    public string loser;

    public SimulatedLog()
    {
        players = new List<SimulatedLogPlayer>();
    }
}

public class SimulatedLogPlayer
{
    public string id;
    public string name;
    public int meta_power;
    public List<SimulatedLogCharacter> characters;

    public SimulatedLogPlayer()
    {
        characters = new List<SimulatedLogCharacter>();
    }
}

public class SimulatedLogCharacter
{
    public string id;
    public string parent_id;
    /// <summary>
    /// LoadPlayer does not set doc_type or range, so both keep their default values in the log.
    /// </summary>
    public string doc_type;
    public int range;
    public int attack_speed;
    public int level;
    public List<string> left_frame;
    public List<string> right_frame;
    public List<SimulatedLogSkill> skills;

    public SimulatedLogCharacter()
    {
        left_frame = new List<string>();
        right_frame = new List<string>();
        skills = new List<SimulatedLogSkill>();
    }
}

public class SimulatedLogSkill
{
    public string id;
    public string parent_id;
    public string code;
    public int level;
}
