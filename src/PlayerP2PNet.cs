using UnityEngine;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// A two-player match over UDP with one peer. Both peers greet each other with a seed, start the
/// same layout from the two seeds together, tell each other of the stones they take, and the peer
/// whose run ends first loses.
/// </summary>
public class PlayerP2PNet : MonoBehaviour
{
	public static int gameStatus = 0; // 0 no match, 1 match running
	public static PlayerP2PNet instance;

	public int gameOverType = 0; // 1 this player won
	public int peerScore = 0;

	private UdpClient gameSocket;
	private IPEndPoint gamePeer;
	private int gameSeed = 0;
	private bool gameWaiting = false;
	private float gameHelloTime = 0;

	void Awake ()
	{
		instance = this;
	}

	public void GameMatch (int mLocalPort, string mPeerHost, int mPeerPort)
	{
		if (gameSocket != null) {
			gameSocket.Close ();
		}
		gameSocket = new UdpClient (mLocalPort);
		gamePeer = new IPEndPoint (Dns.GetHostAddresses (mPeerHost).First (tempAddress => tempAddress.AddressFamily == AddressFamily.InterNetwork), mPeerPort);
		gameSeed = new System.Random ().Next (1, int.MaxValue);
		gameStatus = 0;
		gameWaiting = true;
		gameHelloTime = 0;
	}

	private void GameSend (string mMessage)
	{
		byte[] tempBytes = Encoding.UTF8.GetBytes (mMessage);
		gameSocket.Send (tempBytes, tempBytes.Length, gamePeer);
	}

	void Update ()
	{
		if (gameSocket == null) {
			return;
		}

		// Greets the peer once a second until it answers.
		if (gameWaiting && Time.time >= gameHelloTime) {
			gameHelloTime = Time.time + 1;
			GameSend ("hello " + gameSeed);
		}

		while (gameSocket.Available > 0) {
			IPEndPoint tempFrom = null;
			string[] tempMsg = Encoding.UTF8.GetString (gameSocket.Receive (ref tempFrom)).Split (' ');

			if (tempMsg [0] == "hello" && gameWaiting) {
				GameSend ("hello " + gameSeed);
				gameWaiting = false;

				Random.InitState (gameSeed ^ int.Parse (tempMsg [1]));
				gameOverType = 0;
				peerScore = 0;
				gameStatus = 1;
				PlayerController.instance.gameMode = 1;
				PlayerController.instance.GameStart ();
			} else if (tempMsg [0] == "score" && gameStatus == 1) {
				peerScore = int.Parse (tempMsg [1]);
				PlayerController.instance.GameDrawDestoryStone (int.Parse (tempMsg [2]), false);
			} else if (tempMsg [0] == "over" && gameStatus == 1) {
				gameOverType = 1;
				PlayerController.instance.StartCoroutine (PlayerController.instance.GameOver ());
			}
		}
	}

	public void GameP2PScoreUpdated (int mScore, int mStoneId)
	{
		GameSend ("score " + mScore + " " + mStoneId);
	}

	// This run ended: tells the peer and ends the match here.
	public void GameOver ()
	{
		if (gameStatus == 1) {
			GameSend ("over");
		}
		gameStatus = 0;
	}
}
