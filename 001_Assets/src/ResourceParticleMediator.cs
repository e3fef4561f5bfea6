/*
 * Sends a particle stream of resource icons from one point to another, then shows an end effect at
 * the destination. InitAndPlay places and aims the emitter, picks the icon texture and plays a
 * transfer sound. Play runs once the texture is in place and turns on the end effect after one
 * particle lifetime. Stop cuts emission and, after that same lifetime, hides the end effect and
 * raises OnCompleteShowing.
 */
using Assets.Scripts.Pool;
using System;
using System.Collections;
using UnityEngine;

public class ResourceParticleMediator : MonoBehaviour
{
	[SerializeField]
	private GameObject _particleEnd;

	[SerializeField]
	private GameObject _particleResource;

	public Action OnReady;

	public Action OnCompleteShowing;

	private Animator _animator;

	private Vector3 ToPosition;

	private ParticleSystem ps;

	private bool _reverse;

	/// <summary>
	/// The prefab's emission rate, cached so that InitAndPlay can restore it after Stop has set the
	/// rate to 0.
	/// </summary>
	private float _emissionRate;

	/// <summary>
	/// Particle lifetime in seconds, set by UpdateFromPosition and reused as the delay before the
	/// end effect is shown or hidden.
	/// </summary>
	public float time;
	
	private void Awake()
	{
		this._particleEnd.SetActive(false);
		this._particleResource.SetActive(false);

		this.ps = this._particleResource.GetComponent<ParticleSystem>();
		this._emissionRate = ps.emissionRate;
	}

	public void InitAndPlay(ResourceParticleType rpt, Vector3 fromPosition, Vector3 toPosition, bool reverse = false)
	{
		this._reverse = reverse;
		// Stored before UpdateFromPosition runs, because that method reads it as the target.
		this.ToPosition = toPosition;

		ps.emissionRate = _emissionRate;

		this.UpdateFromPosition(fromPosition);

		LoadIcons (rpt);
		
		switch (rpt) 
		{
			case ResourceParticleType.Cash:				
				Pool.Sfx.PlaySoundOnCam( SfxType.MenuAndSystem.CashTransfer );
				break;			
			case ResourceParticleType.Coins:				
				Pool.Sfx.PlaySoundOnCam( SfxType.MenuAndSystem.CoinsTransfer );
				break;
			case ResourceParticleType.Attractivity:
				Pool.Sfx.PlaySoundOnCam( SfxType.MenuAndSystem.AttractivityTransfer );
				break;			
			case ResourceParticleType.Xp:
			case ResourceParticleType.Stars:
				Pool.Sfx.PlaySoundOnCam( SfxType.MenuAndSystem.XpTransfer );
				break;
		}
	}

	/// <summary>
	/// Coins keep the material's current texture and play at once. The other types load an icon
	/// asynchronously and only play in the callback, so OnReady fires later for them.
	/// </summary>
	private void LoadIcons(ResourceParticleType rpt)
	{
		if (rpt == ResourceParticleType.Coins)
		{
			Play ();
		}
		else if (rpt == ResourceParticleType.Cash)
		{
			Pool.Assets.GetIconTexture("cash1", (texture) =>{
				_particleResource.GetComponent<ParticleSystemRenderer>().material.mainTexture = texture;

				Play();
			});
		}
		else if (rpt == ResourceParticleType.Xp)
		{
			Pool.Assets.GetIconTexture("xpstar1", (texture) =>{
				_particleResource.GetComponent<ParticleSystemRenderer>().material.mainTexture = texture;

				Play();
			});
		}
		else if (rpt == ResourceParticleType.Attractivity)
		{
			Pool.Assets.GetIconTexture("attractivity1", (texture) =>{
				_particleResource.GetComponent<ParticleSystemRenderer>().material.mainTexture = texture;

				Play();
			});
		}
		else if (rpt == ResourceParticleType.Stars)
		{
			Pool.Assets.GetIconTexture("xpstar2", (texture) => {
				_particleResource.GetComponent<ParticleSystemRenderer>().material.mainTexture = texture;

				Play();
			});
		}
	}

	private void Play()
	{
		if (OnReady != null)
		{
			OnReady ();
		}

		this._particleResource.SetActive(true);
		
		this.StartCoroutine(
			this.WaitingFor(this.time, 
				() => { 
					this._particleEnd.SetActive(true); 
				}
			)
		);
	}

	/// <summary>
	/// With needCallBack, particles already emitted get time seconds to finish before the end
	/// effect is hidden and OnCompleteShowing runs. Otherwise both happen at once and the callback
	/// is dropped.
	/// </summary>
	public void Stop(bool needCallBack = true)
	{
		this._particleResource.GetComponent<ParticleSystem>().emissionRate = 0;

		if(needCallBack)
		{
			this.StartCoroutine(
				this.WaitingFor(this.time, 
					() => { 
						this._particleEnd.SetActive(false); 
						
						if(OnCompleteShowing != null)
						{
							OnCompleteShowing();
						}
					}
				)
			);
		}
		else
		{
			this._particleEnd.SetActive(false);
			
			OnCompleteShowing = null;
		}
	}
	
	public void UpdateFromPosition(Vector3 FromPosition)
	{
		// Reset from ToPosition on each call, so a reverse swap from an earlier call does not
		// carry over.
		this._particleEnd.transform.position = this.ToPosition;
		this._particleResource.transform.position = FromPosition;
		
		var x = this._particleEnd.transform.position - this._particleResource.transform.position;

		// Lifetime is distance divided by speed so that particles expire at the target; for
		// example, 6 units at speed 3 gives 2 seconds.
		this.ps.startLifetime = (x.magnitude/this.ps.startSpeed);
		this.time = ps.startLifetime;

		x.Normalize();
				
		// Heading in degrees, measured from the y axis toward x; for example, direction (1, 0)
		// gives 90. Reverse adds 180 to point the other way.
		var angle = Mathf.Atan2(x.x,x.y) * 180.0f / 3.1415927f + (this._reverse ? 180 : 0);

		this._particleResource.transform.rotation = Quaternion.Euler(new Vector3(270.0f + angle, 90f, 0f));
				
		// In reverse mode the emitter and the end effect trade places, so the particles flow from
		// the target back to the start.
		if(this._reverse)
		{
			var endPosition = this._particleEnd.transform.position;

			this._particleEnd.transform.position = this._particleResource.transform.position;
			this._particleResource.transform.position = endPosition;
		}
	}

	IEnumerator WaitingFor(float secs, Action callBack)
	{
		yield return new WaitForSeconds(secs);
		
		callBack();
	}
}
