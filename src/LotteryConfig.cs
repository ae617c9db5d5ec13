/*
 * Holds the lottery settings and answers prize queries about them: GetPrizeDescription checks a
 * drawn number against the SPECIAL, FIRST_PRIZE and SECOND_PRIZE number lists in that order, and
 * GetListReward lists all four tiers' rewards with their labels. LotterySinglePrize holds one
 * tier's winning numbers and reward, and can format or search those numbers itself.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class LotteryConfig
{
public LotteryConfig()
{
}

	public string reset_time
	{
		get;
		set;
	}

	public LotteryPrizes prizes
	{
		get;
		set;
	}

	public int max_turn
	{
		get;
		set;
	}

	public int price
	{
		get;
		set;
	}

	/// <summary>
	/// Tiers are scanned from highest to lowest and the first match returns, so a number listed in
	/// both SPECIAL and FIRST_PRIZE gets the special label. A number found in none of the three
	/// lists gets the consolation label; CONSOLATION_PRIZE.number is never read here.
	/// </summary>
	public string GetPrizeDescription(int number)
	{
		for (int i = 0; i < this.prizes.SPECIAL.number.Count; i++)
		{
			if (number == this.prizes.SPECIAL.number[i])
			{
				return "Giải đặc biệt";
			}
		}
		for (int j = 0; j < this.prizes.FIRST_PRIZE.number.Count; j++)
		{
			if (number == this.prizes.FIRST_PRIZE.number[j])
			{
				return "Giải nhất";
			}
		}
		for (int k = 0; k < this.prizes.SECOND_PRIZE.number.Count; k++)
		{
			if (number == this.prizes.SECOND_PRIZE.number[k])
			{
				return "Giải nhì";
			}
		}
		return "Giải khuyến khích";
	}

	/// <summary>
	/// Builds a new list with exactly four entries in fixed order (special, first, second,
	/// consolation), each pairing a tier's reward with the same label GetPrizeDescription returns
	/// for that tier.
	/// </summary>
	public List<RewardListData> GetListReward()
	{
		List<RewardListData> list = new List<RewardListData>();
		RewardListData rewardListData = new RewardListData();
		rewardListData.reward = this.prizes.SPECIAL.reward;
		rewardListData.description = "Giải đặc biệt";
		list.Add(rewardListData);
		RewardListData rewardListData2 = new RewardListData();
		rewardListData2.reward = this.prizes.FIRST_PRIZE.reward;
		rewardListData2.description = "Giải nhất";
		list.Add(rewardListData2);
		RewardListData rewardListData3 = new RewardListData();
		rewardListData3.reward = this.prizes.SECOND_PRIZE.reward;
		rewardListData3.description = "Giải nhì";
		list.Add(rewardListData3);
		RewardListData rewardListData4 = new RewardListData();
		rewardListData4.reward = this.prizes.CONSOLATION_PRIZE.reward;
		rewardListData4.description = "Giải khuyến khích";
		list.Add(rewardListData4);
		return list;
	}

}

public class LotteryPrizes
{
public LotteryPrizes()
{
}

	public LotterySinglePrize SPECIAL
	{
		get;
		set;
	}

	public LotterySinglePrize FIRST_PRIZE
	{
		get;
		set;
	}

	public LotterySinglePrize SECOND_PRIZE
	{
		get;
		set;
	}

	public LotterySinglePrize CONSOLATION_PRIZE
	{
		get;
		set;
	}

}

public class LotterySinglePrize
{
public LotterySinglePrize()
{
}

	public List<int> number
	{
		get;
		set;
	}

	public RewardScript reward
	{
		get;
		set;
	}

	/// <summary>
	/// Joins the numbers with "  -  " between them and none after the last, so [3, 17, 42] gives "3
	/// -  17  -  42", [5] gives "5", and an empty list gives an empty string.
	/// </summary>
	public string NumberDescription()
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < this.number.Count; i++)
		{
			if (i < this.number.Count - 1)
			{
				stringBuilder.Append(this.number[i].ToString() + "  -  ");
			}
			else
			{
				stringBuilder.Append(this.number[i].ToString());
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Linear scan that returns on the first match; an empty list always gives false.
	/// </summary>
	public bool HasNumber(int num)
	{
		for (int i = 0; i < this.number.Count; i++)
		{
			if (num == this.number[i])
			{
				return true;
			}
		}
		return false;
	}

}
