/*
 * Builds a simulated match roster: the local player first, then generated names, cut to
 * playerCount. Each player's onDieCallback records it once in leaderBoard with a place counting
 * down from playerCount, so with 10 players the first to die is placed 10th.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class FakeMultiMatch
{
    public readonly List<Player> players;
    public readonly List<(Player, int)> leaderBoard = new List<(Player, int)>();

    public FakeMultiMatch(Player localPlayer, int playerCount)
    {
        var position = playerCount;

        players = new Player[] {localPlayer}
            .Concat(NameGenerator.Names().Select(x => new Player(x)))
            .Take(playerCount)
            .Apply(p => p.onDieCallback = () =>
            {
                if(leaderBoard.All(x => x.Item1 != p)) leaderBoard.Add((p, position--));
            }).ToList();
    }

    public class Player
    {
        public readonly string name;
        public readonly bool local;
        public Action onDieCallback;

        public Color color;

        public Player(string name, bool local = false)
        {
            this.name = name;
            this.local = local;
        }
    }
}
