/*
 * Runs a whole two-team battle at once, without animation, and records it as a list of actions.
 * LoadBattle clears the previous run, spawns one simulated character per character of each user,
 * and fills the parallel lists for targets, team counts and ids. PrepareForBattle then queues
 * every character by attack speed, and GenerateBattle loops: wait out the front entry's time, let
 * that character attack, requeue it and resort. Deaths reported back through SOnDying remove the
 * character from the queue and end the loop once a team has no one left; the finished log is
 * turned into JSON and handed to BattlePvpController.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleSimulator : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; SimulatedCharacter reads listPlayer through it while passives are loaded.
    /// </summary>
    public static BattleSimulator StaticScript;
    public List<SimulatedCharacter> listPlayer = new List<SimulatedCharacter>();
    public GameObject Player1;
    public GameObject Player2;

    /// <summary>
    /// Living characters per team, indexed by team 0 or 1; reaching zero ends the battle.
    /// </summary>
    private List<int> countTeam = new List<int>();
    private List<string> idTeam = new List<string>();

    private List<UserScript> listUser = new List<UserScript>();
    /// <summary>
    /// Re-sorted after each turn so that index 0 is the next character to act.
    /// </summary>
    private List<QueueNextAttack> queueTurn = new List<QueueNextAttack>();
    /// <summary>
    /// One entry per character at the same position as in listPlayer, because indexPlayer is the
    /// listPlayer position at load time.
    /// </summary>
    private List<QueueTargetByRange> listTarget = new List<QueueTargetByRange>();
    private List<BattleSimulatedAction> listAction = new List<BattleSimulatedAction>();

    private const float s_deltaTime = 0.1f;
    private bool onPlaying = false;
    private SimulatedLog lastLog;
    private CombatMode _mode;

    void Awake()
    {
        StaticScript = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    private SimulatedLogPlayer LoadPlayer(UserScript user)
    {
        SimulatedLogPlayer player = new SimulatedLogPlayer(); ;
        player.id = user.player.id;
        player.name = user.player.name;
        player.meta_power = user.player.meta_power;

        for (int i = 0; i < user.characters.Count; i++)
        {
            SimulatedLogCharacter character = new SimulatedLogCharacter();
            character.id = user.characters[i].id;
            character.parent_id = user.characters[i].parent_id;
            character.attack_speed = (int)user.characters[i].TotalAttackSpeed;
            character.level = user.characters[i].level;
            character.left_frame = user.characters[i].left_frame;
            character.right_frame = user.characters[i].right_frame;

            // Every character receives the full listSkill of its user, not only its own skills.
            for (int j = 0; j < user.listSkill.Count; j++)
            {
                character.skills.Add(new SimulatedLogSkill() { id = user.listSkill[j].id, parent_id = user.listSkill[j].parent_id, code = user.listSkill[j].code, level = user.listSkill[j].level });
            }
            player.characters.Add(character);
        }

        return player;
    }

    private void SOnDying(SimulatedCharacter player)
    {
        // Only a character still in the queue is counted, so a second death report for the same
        // character changes nothing.
        for (int i = 0; i < queueTurn.Count; i++)
        {
            if (queueTurn[i].index == player.indexPlayer)
            {
                queueTurn.RemoveAt(i);
                listTarget[player.indexPlayer].isDead = true;
                countTeam[player.indexTeam]--;
                CheckEndBattleCondition(player.indexTeam);
                break;
            }
        }
    }

    private static int CompareTimeRemain(QueueNextAttack item1,
                                   QueueNextAttack item2)
    {
        return item1.timeRemain.CompareTo(item2.timeRemain);
    }

    private void OrderQueueAttack()
    {
        queueTurn.Sort(CompareTimeRemain);
    }

    private void CheckEndBattleCondition(int deadTeam)
    {
        if (countTeam[deadTeam] <= 0)
        {
            onPlaying = false;
            // There are two teams, so the winner is whichever team did not just lose its last
            // character.
            var winnerTeam = deadTeam == 0 ? 1 : 0;
            lastLog.winner = idTeam[winnerTeam];
            lastLog.loser = idTeam[deadTeam];
        }
    }

    private void ClearOldCharacter()
    {
        if(!listPlayer.IsNullOrEmpty())
        {
            foreach(var player1 in listPlayer)
            {
                Destroy(player1.gameObject);
            }
        }
    }

    public void LoadBattle(UserScript user1, UserScript user2, CombatMode mode)
    {
        // Game objects from the previous run are destroyed before the lists are replaced.
        ClearOldCharacter();
        listPlayer = new List<SimulatedCharacter>();
        _mode = mode;
        lastLog = new SimulatedLog();
        listAction = new List<BattleSimulatedAction>();
        queueTurn = new List<QueueNextAttack>();
        listTarget = new List<QueueTargetByRange>();
        listUser = new List<UserScript>();
        idTeam = new List<string>();
        countTeam = new List<int>();

        listUser.Add(user1);
        listUser.Add(user2);
        for (int i = 0; i < listUser.Count; i++)
        {
            for (int j = 0; j < listUser[i].characters.Count; j++)
            {
                // listPlayer.Count is passed as the index, so indexPlayer matches positions in
                // listPlayer and listTarget; with 3 characters per user, the second user's
                // characters get 3, 4 and 5.
                listPlayer.Add(LoadSimulateCharacter(listUser[i].characters[j], listPlayer.Count, i));
            }
            idTeam.Add(listUser[i].player.id);
            countTeam.Add(listUser[i].characters.Count);
        }

        PrepareForBattle();
    }

    private SimulatedCharacter LoadSimulateCharacter(CharacterScript c, int i, int team)
    {
        GameObject clone = Instantiate(Player1) as GameObject;
        clone.transform.parent = this.transform;
        clone.GetComponent<SimulatedCharacter>().characterScript = c;
        clone.GetComponent<SimulatedCharacter>().indexPlayer = i;
        clone.GetComponent<SimulatedCharacter>().indexTeam = team;
        clone.GetComponent<SimulatedCharacter>().LoadNewCharacterObject();
        // OnBeginBattle runs before this character is added to listPlayer, so team and enemy
        // passives see only characters loaded earlier.
        clone.GetComponent<SimulatedCharacter>().OnBeginBattle();
        clone.GetComponent<SimulatedCharacter>().SOnDying = SOnDying;
        listTarget.Add(new QueueTargetByRange() { index = i, range = c.characterData.range, team = team, isDead = false });
        return clone.GetComponent<SimulatedCharacter>();
    }

    private void PrepareForBattle()
    {
        onPlaying = true;
        for (int i = 0; i < listPlayer.Count; i++)
        {
            AddNextQueue(i);
        }
        OrderQueueAttack();
        GenerateBattle();
    }

    private void AddNextQueue(int i)
    {
        // FinalAttackSpeed is used directly as the wait, so a smaller value means more frequent
        // turns.
        queueTurn.Add(new QueueNextAttack() { index = i, timeRemain = (float)listPlayer[i].FinalAttackSpeed, team = listPlayer[i].indexTeam });
    }

    private void UpdateTimeListQueue(float time)
    {
        for (int i = 0; i < queueTurn.Count; i++)
        {
            queueTurn[i].UpdateTimeStep(time);
        }

        for (int i = 0; i < listPlayer.Count; i++)
        {
            listPlayer[i].UpdateSimulatedTime(time);
        }
    }

    private void GenerateBattle()
    {
        int id = 1;
        // Sequence ids alternate: each turn writes a sleep with id n and its attack with n+1, so
        // turns get 1/2, 3/4 and so on.
        while (onPlaying)
        {
            var nextAttack = queueTurn[0];
            // The front entry's full remaining time is the step that every entry advances by, so
            // after UpdateTimeListQueue it is zero.
            var deltaTime = nextAttack.timeRemain;
            //sleep
            SleepFor(deltaTime, id);
            //Update queue
            UpdateTimeListQueue(deltaTime);

            //Attack
            id++;
            Attack(nextAttack.index, nextAttack.team, id);
            //Add next queue
            AddNextQueue(nextAttack.index);
            queueTurn.RemoveAt(0);
            OrderQueueAttack();
            id++;

            // Caps the run at about 500 turns; if no team is wiped out by then, winner and loser
            // stay unset in the log.
            if(id > 1000)
            {
                onPlaying = false;
            }
        }
        lastLog.action = listAction;
        lastLog.players.Add(LoadPlayer(listUser[0]));
        lastLog.players.Add(LoadPlayer(listUser[1]));

        string log = MzConverter.ToJson(lastLog);
        Debug.Log(log);

        BattlePvpController.StaticScript.ShowBattlePvp(log, 0, _mode);
    }

    private void SleepFor(float time, int id)
    {
        // The wait is truncated to an int in the log (1.9 becomes 1), while the queue advances by
        // the exact value.
        listAction.Add(new BattleSimulatedSleep { action = "SLEEP", sequence_id = id, time_sleep = (int)time });
    }

    private void Attack(int index, int team, int id)
    {
        BattleAttackInfo atk = new BattleAttackInfo();
        atk.attacker = listPlayer[index];
        atk.skill = null;//normal atk
        atk.isSimulate = true;

        // Targets the living enemy with the largest range; ties go to the lower index because only
        // a strictly larger range replaces the choice, and a range of 0 is never picked.
        int indexMaxRange = -1;
        int maxRange = 0;
        for (int i = 0; i < listTarget.Count; i++)
        {
            if (listTarget[i].team != team && listTarget[i].range > maxRange && !listTarget[i].isDead)
            {
                maxRange = listTarget[i].range;
                indexMaxRange = i;
            }
        }
        listAction.Add(listPlayer[index].SimulateAttack(listPlayer[indexMaxRange], atk, OnStunTarget));
        // The attack entry is the last one added, so its sequence id is set after SimulateAttack
        // returns.
        listAction[listAction.Count - 1].sequence_id = id;
    }

    private void OnStunTarget(float timeStun, SimulatedCharacter target)
    {
        // A target killed this turn has already left the queue, so its stun is skipped.
        if(!target.thisTurnInfo.die)
        queueTurn.Find(x => x.index == target.indexPlayer).timeRemain += timeStun;
    }

    void OnDying()
    {

    }
}
