/*
 * A list row view for the leaderboard: after FairyGUI builds it from its package definition, it
 * looks up its controller and text fields, and SetData styles and fills them according to rank.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace Assets.Scripts.Game.Rank
{
    public class RankItem : GComponent
    {
        Controller _rankPM;
        GTextField _rankTxt; 
        GTextField _username;
        GTextField _score;

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            _rankPM = GetController("rankPM");
            _rankTxt = GetChild("rankTxt").asTextField;
            _username = GetChild("username").asTextField;
            _score = GetChild("score").asTextField;
        }

        public void SetData(int rank, string uname, string scoreStr)
        {
            // Ranks 1 to 3 select controller pages 1 to 3 and colour the name red, blue and green;
            // the rank text is written only on the else path, so rank 4, for example, selects page
            // 0 and shows "4" in black.
            if (rank == 1)
            {
                _rankPM.selectedIndex = 1;
                _username.color = Color.red;
            }
            else if (rank == 2)
            {
                _rankPM.selectedIndex = 2;
                _username.color = Color.blue;
            }
            else if (rank == 3)
            {
                _rankPM.selectedIndex = 3;
                _username.color = Color.green;
            }
            else
            {
                _rankPM.selectedIndex = 0;
                _rankTxt.text = rank + string.Empty;
                _username.color = Color.black;
            }
            _username.text = uname;

            _score.text = scoreStr + string.Empty;
        }
    }
}
