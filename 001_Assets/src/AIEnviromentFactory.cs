/*
 * Describes the pool table for the AI in integer table units. PoketsFor builds the pocket list for
 * a game type, GetCornersFromPockets reduces it to the corner pockets, and MinMaxCorners turns
 * those into the table's bounding rectangle. TableCorners chains the first two steps, and AIHelper
 * uses these results to bound ball placement and to sort pockets by distance. Every call builds
 * new lists, so callers may change what they get back.
 */
using System.Collections.Generic;
using Assets.Scripts.Utils;
using Drarorel.DPPE.math;


using UnityEngine;

using Drarorel.Multiplayer.Game;



public class AIEnviromentFactory {
    /// <summary>
    /// Both layouts hold the same six pockets: four Corner90 pockets at X = ±7200, Y = ±3500 and
    /// two Horisontal side pockets at X = 0, Y = ±3800. A game type with no case falls through the
    /// switch and returns the empty list made on the first line.
    /// </summary>
    public static List<AIPocket> PoketsFor(GameType gameType) {
        List<AIPocket> allPockets = new List<AIPocket>();

        switch (gameType) {
            case GameType.NineBall :
            allPockets = new List<AIPocket>();
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = 7200,Y = -3500}, Type = AIPocket.PocketType.Corner90}
                );
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = 7200,Y = 3500}, Type = AIPocket.PocketType.Corner90}
                );
                
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = 0,Y =-3800}, Type = AIPocket.PocketType.Horisontal}
                );
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = 0,Y = 3800}, Type = AIPocket.PocketType.Horisontal}
                );
                
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = -7200,Y = -3500}, Type = AIPocket.PocketType.Corner90}
                );
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = -7200,Y = 3500}, Type = AIPocket.PocketType.Corner90}
                );
                break;


            case GameType.EightBall:
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = 7200,Y = -3500}, Type = AIPocket.PocketType.Corner90}
                );
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = 7200,Y = 3500}, Type = AIPocket.PocketType.Corner90}
                );
                
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = 0,Y =-3800}, Type = AIPocket.PocketType.Horisontal}
                );
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = 0,Y = 3800}, Type = AIPocket.PocketType.Horisontal}
                );
                
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = -7200,Y = -3500}, Type = AIPocket.PocketType.Corner90}
                );
                        allPockets.Add(
                new AIPocket { Position = new Vector2Int{X = -7200,Y = 3500}, Type = AIPocket.PocketType.Corner90}
                );

            
                break;

            
        }
        return allPockets;

    }

    /// <summary>
    /// Any game type other than NineBall and EightBall takes the NineBall layout, so unlike
    /// PoketsFor this never returns an empty list. With the current layouts the result is
    /// (7200,-3500), (7200,3500), (-7200,-3500), (-7200,3500), in that order.
    /// </summary>
    public static List<Vector2Int> TableCorners(GameType gameType) {
        List<Vector2Int> table;

        switch (gameType) {
            case GameType.NineBall :
                table = GetCornersFromPockets(PoketsFor(gameType));
                break;

            case GameType.EightBall:
                table = GetCornersFromPockets(PoketsFor(gameType));
                break;

            
            default:
                table = GetCornersFromPockets(PoketsFor(GameType.NineBall));
                break;
        }

        return table;
    }
    
    /// <summary>
    /// Keeps only Corner90 pockets in list order; side pockets sit outside the corner rectangle (Y
    /// = ±3800 against ±3500) and would distort the bounds.
    /// </summary>
    /// <summary>
    /// The smallest and the largest X and Y of the corners: the table's lower-left and upper-right
    /// corners. No corners give zero for both.
    /// </summary>
    public static void MinMaxCorners(List<Vector2Int> corners, out Vector2Int min, out Vector2Int max) {
        min = Vector2Int.Zero;
        max = Vector2Int.Zero;
        // The first corner seeds all four bounds through i == 0. Starting from the zero values
        // instead would hold min at 0 or below and max at 0 or above. For the four table corners
        // the result is min (-7200,-3500) and max (7200,3500).
        for (int i = 0; i < corners.Count; i++) {
            if (i == 0 || corners[i].X < min.X) min.X = corners[i].X;
            if (i == 0 || corners[i].Y < min.Y) min.Y = corners[i].Y;
            if (i == 0 || corners[i].X > max.X) max.X = corners[i].X;
            if (i == 0 || corners[i].Y > max.Y) max.Y = corners[i].Y;
        }
    }

    public static List<Vector2Int> GetCornersFromPockets(List<AIPocket> allPockets) {
        // A capacity of 4 fits the four corner pockets of both layouts; more corners would simply
        // grow the list.
        List<Vector2Int> corners = new List<Vector2Int>(4);
        for (int i = 0; i < allPockets.Count; i++) {
            if (allPockets[i].Type == AIPocket.PocketType.Corner90) {
                corners.Add(allPockets[i].Position);
            }
        }
        return corners;
    }
}
