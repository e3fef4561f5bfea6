/*
 * This is a tappable coin in the game world. While the club state is active, a mouse or touch
 * release counts as a tap when a raycast hits a collider whose name equals this object's name and
 * the pointer is not over UI. The first tap raises OnCollected, hides the coin graphic, turns on
 * the tap particle effect picked by gfxValue and plays a sound. After that, OnAnimComplete is
 * raised on every frame in which the particle system is no longer alive. Init must run first
 * because it sets the name suffix that the raycast check compares against.
 */
using UnityEngine;
using System;

namespace Assets.Scripts.Pool.View.FreeCoin
{
    public class FreeCoin : MonoBehaviorDrarorel
    {
        /// <summary>
        /// Graphic tier that picks the child names "Coin" + gfxValue and "ParticleTap" + gfxValue;
        /// for example, 10 selects "Coin10" and "ParticleTap10".
        /// </summary>
        private int gfxValue;

        public string PositionID { get; private set; }
        public int Value { get; set; }

        private ParticleSystem ps;
        public Action<FreeCoin> OnAnimComplete;
        public Action<FreeCoin> OnCollected;

        private bool isMouseDown;

        public void Init(int value, int gfxValue, string positionID, bool playAnim)
        {
            Value = value;
            this.gfxValue = gfxValue;
            PositionID = positionID;
            if (!playAnim)
            {
                this.GetComponent<Animator>().SetTrigger("GeneratedBefore");
            }
            // Adds the position ID to the object's name, which tells coins at different spots
            // apart for the name comparison in Update. Each call to Init adds the suffix again.
            gameObject.name += PositionID;
        }

        void Update()
        {
			// Taps only count while the club state is active.
			if (!(Pool.Controller.Fsm.CurrentState is Controller.AppFsm.ClubStateCtrl))
            {
				return;
            }

            if (UnityEngine.Camera.main == null)
            {
                return;
            }

            if (Input.GetMouseButtonUp(0))
            {
                Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // The hit collider's GameObject name must equal this object's full name for the
                // tap to count.
                if (UnityEngine.Physics.Raycast(ray, out hit) && hit.collider.name == gameObject.name)
                {
                    if (Input.touchCount > 0)
                    {//prevents peep through of ui for mobile
                        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                        {//for windows
                            return;
                        }
                    }

                    // A null ps means the coin has not been collected yet. Once ps is set, later
                    // taps do nothing, so OnCollected fires once.
                    if (ps == null)
                    {
                        if (OnCollected != null)
                        {
                            OnCollected(this);
                        }
                        this.transform.Find("Coin").Find("Coin" + gfxValue).gameObject.SetActive(false);
                        GameObject particleGo = this.transform.Find("ParticleTap" + gfxValue.ToString()).gameObject;
                        ps = particleGo.GetComponent<ParticleSystem>();
                        particleGo.SetActive(true);
                        Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.CollectedCoin);
                    }
                }
            }
            // This check runs on every frame after collection, so OnAnimComplete keeps firing
            // until a handler destroys the object.
            if (ps != null)
            {
                if (ps.IsAlive() == false)
                {
                    if (OnAnimComplete != null)
                    {
                        OnAnimComplete(this);
                    }
                }
            }
        }
    }
}
