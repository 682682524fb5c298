/*
 * Leaderboard row: AssignValues stores the friend id and writes the name, score and rank strings
 * into its Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TELSALIA
{
	public class ListItemLeaderboard : MonoBehaviour
	{
		public string fId;
		public string picUrl;

		public Text txtName, txtScore, txtRank;
		public Image imgPic;

		public void AssignValues(string fId, string txtName, string txtScore, string rank)
		{
			this.fId = fId;
			this.txtName.text = txtName;
			this.txtScore.text = txtScore;
			this.txtRank.text = rank;
		}
	}
}
