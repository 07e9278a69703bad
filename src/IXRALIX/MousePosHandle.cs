/*
 * Moves the main camera over the map with a one-finger drag and zooms it with a two-finger pinch.
 * Both run from a frame callback registered in Init and removed in RemoveAtAll. Both gestures are
 * ignored while the player is new or the first touch is over a UI element. The last field links
 * the two: it holds the previous pinch distance, and -1 means no pinch is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace IXRALIX
{
	/// <summary>
	/// 位置改变控制
	/// </summary>
	public class MousePosHandle
	{
		public float MoveSpeed = -1f;
		/// <summary>
		/// Camera bounds on the ground plane, and the fixed height the camera is kept at while
		/// dragging.
		/// </summary>
		float xMin = -25, xMax = 40, zMin = -48, zMax = 11, cameraHeight = 21.5f;
		MainMono Com;
		private Vector2 m_screenpoint1;
		private Vector2 m_screenpoint2;
		Vector2 v;
		Camera m_Camera;
		Vector3 m_CameraPosition;
		Vector3 pos1;
		Vector3 pos2;
		bool m_isEnterUI;
		float dis, result, fov, last = -1;
		public void Init()
		{
			__Init();
		}
		public void SetCom(MainMono com)
		{
			__SetCom(com);
		}
		public void RemoveAtAll()
		{
			__RemoveAtAll();
		}
		public bool IsEnterUICheck()
		{
			return __IsEnterUICheck();
		}
		public void __Init()
		{
			MainManager.Instance.RegisterUpdate(__Update);

			m_Camera = Camera.main;

			m_CameraPosition = m_Camera.transform.position;
			m_isEnterUI = false;
		}
		public void __SetCom(MainMono com)
		{
			Com = com;
		}
		void __Update()
		{
			//新手阶段无法移动
			if (MainManager.Instance.GetGameData().isNewPlayer)
			{
				return;
			}
			if (Input.touchCount == 1)
			{
				__EnterUICheck();

				if (m_isEnterUI)
				{
					return;
				}
				// A finger left from a pinch starts its drag where it is, and the pinch ends.
				if (Input.GetTouch(0).phase == TouchPhase.Began || last != -1)
				{
					pos1 = Input.GetTouch(0).position;
					last = -1;
				}
				if (Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					pos2 = Input.mousePosition;
					m_CameraPosition = m_Camera.transform.position;
					// MoveSpeed is negative, so the camera moves against the finger: a 100 pixel
					// drag to the right over a 0.02 s frame moves it 2 units left.
					v.x = (pos2 - pos1).x;
					v.y = (pos2 - pos1).y;
					//用于运算 DeltaTime 是计算完成上一帧用的时间
					m_CameraPosition += new Vector3(v.x, 0, v.y) * MoveSpeed * Time.deltaTime;
					m_CameraPosition = new Vector3(Mathf.Clamp(m_CameraPosition.x, xMin, xMax), cameraHeight, Mathf.Clamp(m_CameraPosition.z, zMin, zMax));
					m_Camera.transform.position = m_CameraPosition;
					pos1 = pos2;
				}
			}
			else if (Input.touchCount == 2)
			{
				__EnterUICheck();

				if (m_isEnterUI)
				{
					return;
				}

				dis = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);//两点之间的像素距离

				if (last == -1)
				{
					last = dis;
				}
				result = dis - last;
				fov = m_Camera.fieldOfView;
				// Spreading the fingers lowers the field of view and zooms in; a gap 50 pixels
				// wider over a 0.02 s frame takes 3 degrees off before clamping to 40 to 80.
				fov -= result * Time.deltaTime * 3;
				fov = Mathf.Clamp(fov, 40, 80);//更改镜头视野宽窄
				m_Camera.fieldOfView = fov;

				last = dis;
			}
			else
			{
				last = -1;
			}
		}

		void __EnterUICheck()
		{
			int id = Input.GetTouch(0).fingerId;
			m_isEnterUI = EventSystem.current.IsPointerOverGameObject(id);
		}

		/// <summary>
		/// Needs at least one active touch, because it reads touch 0.
		/// </summary>
		bool __IsEnterUICheck()
		{
			int id = Input.GetTouch(0).fingerId;
			return EventSystem.current.IsPointerOverGameObject(id);
		}

		void __RemoveAtAll()
		{
			MainManager.Instance.UnregisterUpdate(__Update);
		}
	}
}
