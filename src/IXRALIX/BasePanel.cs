/*
 * Base for UI panels. A subclass sets its resource path with ABpath. Create then asks UIManager
 * for the panel object, but only while none is held. After that, it runs the init, show and event
 * hooks in that order on every call. DestroyMyself runs the destroy hook, destroys the object and
 * clears the reference, so a later Create builds it again.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


namespace IXRALIX
{
    public class BasePanel : IBasePanel
    {
        public GameObject m_myGo;
        public Transform m_myTran;
        protected MainMono Com;
        protected string m_path;
        protected panelLevel m_level;

        public void ABpath(string str)
        {
            m_path = str;
        }

        public void SetLevel(panelLevel _level)
        {
            m_level = _level;
        }

        public void Create(panelLevel _level)
        {
            __CreateMyself(m_path, _level);
        }

        public void RemoveAtAll()
        {
            _RemoveAtAll();
        }

        public void DestroyMyself()
        {
            _DestroyMyself();
        }

        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void OnShow()
        {
            _OnShow();
        }

        protected virtual void __CreateMyself(string str, panelLevel level)
        {
            // If creation fails, m_myGo stays null and every hook below is skipped.
            if (m_myGo == null)
            {
                m_myGo = UIManager.Instance.CreatePanel(str, level);
                if (m_myGo != null)
                {
                    m_myTran = m_myGo.transform;
                }
            }
            if (m_myGo != null)
            {
                _OnInit();
                _OnShow();
                _AddEvent();
            }
        }

        protected virtual void _OnInit()
        {

        }
        protected virtual void _OnShow()
        {
            // The first child scales from zero to full size over 0.4 seconds with an overshooting
            // ease. SetUpdate(true) runs the tween on unscaled time, so it still plays when
            // Time.timeScale is 0.
            m_myTran.GetChild(0).localScale = Vector3.zero;
            m_myTran.GetChild(0).DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack).SetUpdate(true);
        }
        protected virtual void _RemoveAtAll()
        {

        }
        protected virtual void _AddEvent()
        {

        }
        protected virtual void _OnDestroy()
        {

        }
        protected virtual void _DestroyMyself()
        {
            _OnDestroy();
            UnityEngine.Object.Destroy(m_myGo);
            m_myGo = null;
        }
    }
}
