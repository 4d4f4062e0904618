using UnityEngine;

/// <summary>
/// Sits on the runner (tag "Player"), the stones (tag "Stone") and the cars. On the runner it holds
/// the touch rule.
/// </summary>
public class BlockManager : MonoBehaviour
{
	public int itemTag = 0;
	public int itemActionDiretion = 0;
	public int itemMapId = 0;
	public int itemStatus = 0; // -1 gone, 1 shield

	void OnTriggerEnter (Collider other)
	{
		BlockManager tempItem = other.GetComponent<BlockManager> ();
		if (tag != "Player" || !tempItem || tempItem.itemStatus == -1 || MainController.instance.gameIsRunning != 1) {
			return;
		}

		if (other.tag == "Stone") {
			ScoreManager.instance.Score ++;
			if (PlayerController.instance.gameMode > 0) {
				PlayerController.instance.GameDrawDestoryStone (tempItem.itemTag, true);
			} else {
				PlayerController.instance.GameDrawDestoryStoneObject (tempItem);
			}
		} else if (itemStatus != 1) {
			PlayerController.instance.StartCoroutine (PlayerController.instance.GameOver ());
		}
	}
}
