/*
 * Opens the rocket panel when clicked, unless the touch is over UI.
 */
using UnityEngine;
namespace IXRALIX
{
	public class RocketLvCtrl : MonoBehaviour
	{
		private void OnMouseUpAsButton () {
			if (MainManager.Instance.IsEnterUICheck ()) {
				return;
			}
			MainManager.Instance.ShowRocketPanel ();
		}
	}
}
