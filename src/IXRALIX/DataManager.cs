/*
 * Process-wide singleton, reached through Instance, that forwards gold, best-score and two
 * parameter values to a GoldHandle and relays three change notifications. Init must run before
 * use, because it creates the GoldHandle and the listener dictionaries. Each Register call wraps
 * the caller's Action in a private delegate type and records the pair. The matching Unregister
 * then removes that exact wrapper from the event, and each Invoke call passes its value to every
 * wrapper still subscribed.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using IXRALIX;
using UnityEngine;

namespace IXRALIX
{
    public class DataManager
    {
        private delegate void MyMoneyChange(string str);
        /// <summary>
        /// Each of these three maps goes from the caller's Action to the wrapper lambda added to
        /// its event; the wrapper is a new object, so subtracting the caller's Action itself from
        /// the event would match nothing.
        /// </summary>
        Dictionary<Action<int>, MyParameter1Change> m_dicParameter1Change;
        Dictionary<Action<int>, MyParameter2Change> m_dicParameter2Change;
        Dictionary<Action<string>, MyMoneyChange> m_dicMoneyChange;
        event MyMoneyChange m_MyMoneyChangeEvent;
        private GoldHandle GH;
        public int MoneyExp;

        private delegate void MyParameter1Change(int value);
        private delegate void MyParameter2Change(int value);
        public int Parameter1Exp;
        public int Parameter2Exp;
        event MyParameter1Change m_MyParameter1ChangeEvent;
        event MyParameter2Change m_MyParameter2ChangeEvent;
        public MainMono Com;
        /// <summary>
        /// Before this runs, GH is null and the dictionaries are null, so gold calls fail and
        /// registrations are turned away by the null checks.
        /// </summary>
        public void Init()
        {
            m_dicMoneyChange = new Dictionary<Action<string>, MyMoneyChange>();
            m_dicParameter1Change = new Dictionary<Action<int>, MyParameter1Change>();
            m_dicParameter2Change = new Dictionary<Action<int>, MyParameter2Change>();
            GH = new GoldHandle();
            GH.Init();
        }
        public void RemoveAtAll()
        {

        }
        public void SetComponent(MainMono com)
        {
            Com = com;
        }
        public int GetGold()
        {
            return GH.GetGold();
        }
        public void SetGold(int gold)
        {
            GH.SetGold(gold);
        }
        public string GetStrGold()
        {
            return GH.GetStrGold();
        }
        public string CountStringGold(int money)
        {
            return GH.CountStringGold(money);

        }
        public int GetBest()
        {
            return GH.GetMyBest();
        }
        public void SetBest(int score)
        {
            GH.SetMyBest(score);

        }

        public bool IncomeExpensesMoney(int money)
        {
            return GH.IncomeExpensesMoney(money);
        }

        public void RegisterMoneyChange(Action<string> callback)
        {
            __RegisterMoneyChange(callback);
        }
        public void UnregisterMoneyChange(Action<string> callback)
        {
            __UnregisterMoneyChange(callback);
        }
        public void InvokeMoneyChange(string str)
        {
            // The event field is null when nobody is subscribed; otherwise subscribers run in the
            // order they were added.
            if (m_MyMoneyChangeEvent != null)
            {
                m_MyMoneyChangeEvent(str);
            }
        }

        public void RegisterParameter1Change(Action<int> callback)
        {
            __RegisterParameter1Change(callback);
        }
        public void UnregisterParameter1Change(Action<int> callback)
        {
            __UnregisterParameter1Change(callback);
        }
        public void InvokeParameter1Change(int value)
        {
            if (m_MyParameter1ChangeEvent != null)
            {
                m_MyParameter1ChangeEvent(value);
            }
        }


        public void RegisterParameter2Change(Action<int> callback)
        {
            __RegisterParameter2Change(callback);
        }
        public void UnregisterParameter2Change(Action<int> callback)
        {
            __UnregisterParameter2Change(callback);
        }
        public void InvokeParameter2Change(int value)
        {
            if (m_MyParameter2ChangeEvent != null)
            {
                m_MyParameter2ChangeEvent(value);
            }
        }
        public int GetParameter1()
        {
            return GH.GetParameter1();
        }
        public void SetParameter1(int num)
        {
            GH.SetParameter1(num);
        }
        public bool IncomeExpensesParameter1(int money)
        {
            return GH.IncomeExpensesParameter1(money);
        }

        public int GetParameter2()
        {
            return GH.GetParameter2();
        }
        public void SetParameter2(int num)
        {
            GH.SetParameter2(num);
        }
        public bool IncomeExpensesParameter2(int money)
        {
            return GH.IncomeExpensesParameter2(money);
        }

        public void SaveMoneyData()
        {
            GH.SaveMoneyData();
        }

        void __RegisterMoneyChange(Action<string> callback)
        {
            // A callback already used as a key is rejected and logged, so one Action is subscribed
            // at most once and fires once per invoke.
            if (m_dicMoneyChange != null && !m_dicMoneyChange.ContainsKey(callback))
            {
                MyMoneyChange tempChange = (s) =>
                {
                    callback(s);
                };
                m_dicMoneyChange.Add(callback, tempChange);
                m_MyMoneyChangeEvent += tempChange;
            }
            else
            {
                LogMag.Log("UIManager __RegisterMoneyChange m_dicMoneyChange is null or has Key");
            }
        }

        void __UnregisterMoneyChange(Action<string> callback)
        {
            if (m_dicMoneyChange != null && m_dicMoneyChange.ContainsKey(callback))
            {
                // Looks up the stored wrapper so the same delegate instance that was added is the
                // one removed.
                MyMoneyChange tempChange = m_dicMoneyChange[callback];
                m_MyMoneyChangeEvent -= tempChange;
                m_dicMoneyChange.Remove(callback);
            }
            else
            {
                LogMag.Log("UIManager __UnregisterMoneyChange m_dicMoneyChange is null or has Key");
            }
        }

        void __RegisterParameter1Change(Action<int> callback)
        {
            // Unlike the money and Parameter2 channels, a duplicate or pre-Init registration here
            // is dropped with no log line.
            if (m_dicParameter1Change != null && !m_dicParameter1Change.ContainsKey(callback))
            {
                MyParameter1Change tempChange = (k) =>
                {
                    callback(k);
                };
                m_dicParameter1Change.Add(callback, tempChange);
                m_MyParameter1ChangeEvent += tempChange;
            }
        }

        void __UnregisterParameter1Change(Action<int> callback)
        {
            if (m_dicParameter1Change != null && m_dicParameter1Change.ContainsKey(callback))
            {
                MyParameter1Change tempChange = m_dicParameter1Change[callback];
                m_MyParameter1ChangeEvent -= tempChange;
                m_dicParameter1Change.Remove(callback);
            }
            else
            {
                LogMag.Log("UIManager __UnregisterKeyChange m_dicKeyChange is null or has Key");
            }
        }

        void __RegisterParameter2Change(Action<int> callback)
        {
            if (m_dicParameter2Change != null && !m_dicParameter2Change.ContainsKey(callback))
            {
                MyParameter2Change tempChange = (c) =>
                {
                    callback(c);
                };
                m_dicParameter2Change.Add(callback, tempChange);
                m_MyParameter2ChangeEvent += tempChange;
            }
            else
            {
                LogMag.Log("UIManager __RegisterCrownChange m_dicCrownChange is null or has Key");
            }
        }

        void __UnregisterParameter2Change(Action<int> callback)
        {
            if (m_dicParameter2Change != null && m_dicParameter2Change.ContainsKey(callback))
            {
                MyParameter2Change tempChange = m_dicParameter2Change[callback];
                m_MyParameter2ChangeEvent -= tempChange;
                m_dicParameter2Change.Remove(callback);
            }
            else
            {
                LogMag.Log("UIManager __UnregisterCrownChange m_dicCrownChange is null or has Key");
            }
        }

        void __ShowPanelHandle<T>() where T : BasePanel, new()
        {
            string Name = typeof(T).ToString();

            if (Name == "proEscapeMasters.PanelRaffle")
            {

            }
            else if (Name == "proEscapeMasters.PanelTreasureChest")
            {

            }
            else
            {

            }
        }
        /// <summary>
        /// Private, so the only instance is the one created lazily by Instance.
        /// </summary>
        DataManager()
        {
        }
        private static DataManager instance;
        public static DataManager Instance
        {
            get
            {
                // Created on first access without Init; whoever first uses the instance still has
                // to call Init.
                if (instance == null)
                {
                    instance = new DataManager();
                }
                return instance;
            }
        }
        static Dictionary<string, BasePanel> m_dicPanelList = new Dictionary<string, BasePanel>();

    }
}
