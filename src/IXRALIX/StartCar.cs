/*
 * Ends the new-player stage on the first click: it clears the flag, saves it, hides the hint child
 * and opens the game panel; later clicks do nothing.
 */
using UnityEngine;
namespace IXRALIX
{
    public class StartCar : MonoBehaviour
    {
        public void NewPlayer(bool isNew) {
            transform.GetChild(0).gameObject.SetActive(isNew);
        }
        private void OnMouseUpAsButton() {
            GameData tempData = MainManager.Instance.GetGameData();
            if (tempData.isNewPlayer) {
                tempData.isNewPlayer = false;
                MainManager.Instance.SaveGameData();
                NewPlayer(false);
                UIManager.Instance.ShowPanel<Panel_Game>(panelLevel.Normal);
            }

        }
    }
}
