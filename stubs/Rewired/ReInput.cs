// Stand-in for the Rewired input asset (ReInput): the entry point to the players and the shared controllers.
// The host or a test feeds input through the players (Player.SetButton/SetAxis) and ReInput.controllers.Mouse.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerList players { get; private set; } = new PlayerList();
        public static ControllerList controllers { get; private set; } = new ControllerList();

        // Stand-in only: forgets all players and input (for tests).
        public static void Reset()
        {
            players = new PlayerList();
            controllers = new ControllerList();
        }

        public class PlayerList
        {
            private readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!byId.ContainsKey(playerId))
                    byId[playerId] = new Player();
                return byId[playerId];
            }
        }

        public class ControllerList
        {
            public Mouse Mouse { get; } = new Mouse();
        }
    }
}
