/*
 * MonoBehaviour that, in Awake, immediately loads the scene named SceneTable.
 */
using UnityEngine;

namespace Assets.Scripts.Pool
{
    public class GameLoader : MonoBehaviour
    {
        public GameLoader()
        {
        }

        private void Awake()
        {
            Application.LoadLevel("SceneTable");
        }
    }
}
