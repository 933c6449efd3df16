/*
 * Holds static layout values: one 3D position for the public poker controller and four seat
 * positions, two at negative x and two at positive x.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Dummy
{
    public class DummyTableConfig
    {
        public static readonly Vector3 PublicPokerControllerPos = new Vector3(-17.2f, 23f, -13.5f);

        public static readonly List<Vector2> Seats = new List<Vector2>
        {
            new Vector2(-566f, -62f),
            new Vector2(-566f, 228f),
            new Vector2(569f, 228f),
            new Vector2(569f, -62f),
        };
    }
}
