/*
 * Carries the profile fields a player can edit, all as plain strings.
 */
using DummyWorld;
using UnityEngine;

namespace Modules_Lobby
{
    public class ProfileInfoEditData
    {
        public string name;
        public string autograph;
        public string gender;
        public string birthday;
        public string phone;
    }
}
