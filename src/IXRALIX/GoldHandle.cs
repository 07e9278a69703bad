/*
 * Holds the player's money, best score and two numeric counters in memory and mirrors each of them
 * to PlayerPrefs. Init reads all four back. The setters and IncomeExpenses methods change a value,
 * raise DataManager's change event for it and save it at once. The IncomeExpenses methods share
 * one rule: a non-negative amount always applies, and a negative one applies only if the current
 * value covers it. CountStringGold turns money into the short K/M text sent with money change
 * events.
 */
using UnityEngine;
namespace IXRALIX
{
	public class GoldHandle
	{
		public int GetParameter1()
		{
			return __GetParameter1();
		}
		public void SetParameter1(int num)
		{
			__SetParameter1(num);
		}
		public bool IncomeExpensesParameter1(int InEx)
		{
			return __IncomeExpensesParameter1(InEx);
		}
		public int GetParameter2()
		{
			return __GetParameter2();
		}
		public void SetParameter2(int num)
		{
			__SetParameter2(num);
		}
		public bool IncomeExpensesParameter2(int InEx)
		{
			return __IncomeExpensesParameter2(InEx);
		}
		/// <summary>
		/// 获得最好成绩存档
		/// </summary>
		/// <returns></returns>
		public int GetMyBest()
		{
			return m_myBest;
		}
		/// <summary>
		/// Saves the score as given, with no comparison against the stored best.
		/// </summary>
		public void SetMyBest(int score)
		{
			__SetBest(score);
		}
		public int GetGold()
		{
			return __GetMoney();
		}
		/// <summary>
		/// Sets money without raising the money change event, then saves money and both counters.
		/// </summary>
		public void SetGold(int gold)
		{
			__SetGold(gold);
		}
		public bool IncomeExpensesMoney(int InEx)
		{
			return __IncomeExpensesMoney(InEx);
		}
		public string GetStrGold()
		{
			return __GetStrGold();
		}
		public void Init()
		{
			__Init();
		}
		public string CountStringGold(int money)
		{
			return __CountStringGold(money);
		}
		/// <summary>
		/// 数据储存
		/// </summary>
		public void SaveMoneyData()
		{
			__SaveMoneyData();
		}
		#region RealizeMethod

		/// <summary>
		/// All four values start at 0 until Init reads PlayerPrefs, which also returns 0 for keys
		/// never saved.
		/// </summary>
		private int m_myMoney;

		private int m_myBest;

		private int m_myParameter1;//人物价值

		private int m_myParameter2;//两个参数确定路线

		#region 
		private int __GetMoney()
		{
			return m_myMoney;
		}
		private void __SetGold(int gold)
		{
			m_myMoney = gold;

			__SaveMoneyData();
		}

		private int __GetParameter1()
		{
			return m_myParameter1;
		}

		private void __SetParameter1(int Parameter1)
		{
			m_myParameter1 = Parameter1;

			DataManager.Instance.InvokeParameter1Change(Parameter1);

			__SaveMyParameter1();
		}
		private void __SetKey(int key)
		{
			m_myParameter1 = key;
		}
		private void __SetParameter2(int Parameter2)
		{
			m_myParameter2 = Parameter2;

			DataManager.Instance.InvokeParameter2Change(Parameter2);

			__SaveMyParameter2();
		}
		private int __GetParameter2()
		{
			return m_myParameter2;
		}


		private string __GetStrGold()
		{
			return __CountStringGold(m_myMoney);
		}

		/// <summary>
		/// Writes money and both counters; the best score is saved separately by __SetBest.
		/// </summary>
		private void __SaveMoneyData()
		{
			__SaveMyMoney();

			__SaveMyParameter1();

			__SaveMyParameter2();
		}

		/// <summary>
		/// With 300 in hand, -200 leaves 100 and returns true, while -500 changes nothing and
		/// returns false. The change event fires in every case, so listeners also refresh on a
		/// rejected spend. Only income is added to DataManager's MoneyExp total, and a zero amount
		/// takes the income path.
		/// </summary>
		private bool __IncomeExpensesMoney(int InEx)
		{
			if (InEx >= 0)
			{
				m_myMoney += InEx;

				DataManager.Instance.MoneyExp += InEx;

				DataManager.Instance.InvokeMoneyChange(__GetStrGold());

				__SaveMyMoney();
			}
			else
			{
				if (m_myMoney >= Mathf.Abs(InEx))
				{
					m_myMoney += InEx;
					DataManager.Instance.InvokeMoneyChange(__GetStrGold());
					__SaveMyMoney();
				}
				else
				{
					DataManager.Instance.InvokeMoneyChange(__GetStrGold());
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Same rule as money, applied to the first counter and its Parameter1Exp total.
		/// </summary>
		private bool __IncomeExpensesParameter1(int InEx)
		{
			if (InEx >= 0)
			{
				m_myParameter1 += InEx;

				DataManager.Instance.Parameter1Exp += InEx;

				DataManager.Instance.InvokeParameter1Change(m_myParameter1);

				__SaveMyParameter1();
			}
			else
			{
				if (m_myParameter1 >= Mathf.Abs(InEx))
				{
					m_myParameter1 += InEx;

					DataManager.Instance.InvokeParameter1Change(m_myParameter1);
					__SaveMyParameter1();
				}
				else
				{
					DataManager.Instance.InvokeParameter1Change(m_myParameter1);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Same rule again, for the second counter.
		/// </summary>
		private bool __IncomeExpensesParameter2(int InEx)
		{
			if (InEx >= 0)
			{
				m_myParameter2 += InEx;

				DataManager.Instance.Parameter2Exp += InEx;

				DataManager.Instance.InvokeParameter2Change(m_myParameter2);

				__SaveMyParameter2();
			}
			else
			{
				if (m_myParameter2 >= Mathf.Abs(InEx))
				{
					m_myParameter2 += InEx;
					DataManager.Instance.InvokeParameter2Change(m_myParameter2);
					__SaveMyParameter2();
				}
				else
				{
					DataManager.Instance.InvokeParameter2Change(m_myParameter2);
					return false;
				}
			}
			return true;
		}
		private void __Init()
		{
			__ReadMyData();
		}
		#endregion

		#region Record

		private void __SetBest(int score)
		{
			m_myBest = score;

			PlayerPrefs.SetInt("MyBest", m_myBest);
		}

		#region MyMoney

		private void __SaveMyMoney()
		{
			PlayerPrefs.SetInt("MyMoney", m_myMoney);
		}

		private void __SaveMyParameter1()
		{
			PlayerPrefs.SetInt("MyParameter1", m_myParameter1);
		}

		private void __SaveMyParameter2()
		{
			PlayerPrefs.SetInt("MyParameter2", m_myParameter2);
		}

		#endregion
		#endregion
		#region LoadData
		private void __ReadMyData()
		{
			m_myMoney = PlayerPrefs.GetInt("MyMoney");

			m_myBest = PlayerPrefs.GetInt("MyBest");

			m_myParameter1 = PlayerPrefs.GetInt("MyParameter1");
			m_myParameter2 = PlayerPrefs.GetInt("MyParameter2");
		}
		#endregion

		#region Handle
		/// <summary>
		/// 自动转换成K,M
		/// </summary>
		/// <param name="_money"></param>
		/// <returns></returns>
		public string __CountStringGold(int _money)
		{
			float num = _money;
			string gold = num.ToString();
			// Money over 1000 and below 500000 is cut to tenths of a thousand: 1500 gives 15
			// hundreds, so 1.5K, and 499999 gives 499.9K. Values up to 1000 print unchanged.
			if (num > 1000 && num < 500000)
			{
				gold = ((int)(num / 100) * 0.1f).ToString("0.0") + "K";
			}
			else if (num >= 500000)
			{
				// From 500000 up the value is cut to tenths of a million, so 500000 gives 0.5M and
				// 2340000 gives 2.3M.
				gold = ((int)(num / 100000) * 0.1f).ToString("0.0") + "M";
			}
			return gold;
		}
		#endregion
		#endregion
	}
}
