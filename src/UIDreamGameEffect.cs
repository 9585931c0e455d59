/*
 * Switches between a normal and a special particle effect and ramps up the special effect's
 * emission. SetActive turns on one of the two systems and resets the special system's rate to the
 * normal level. Each AddParticle call raises that rate in fixed steps until it reaches the
 * maximum.
 */
using UnityEngine;

//夢幻ゲームのエフェクト
public class UIDreamGameEffect : UIMonoBehaviour
{
	private ParticleSystem _particleSys = null;

	private ParticleSystem _particleSysSP = null;

	private float _particleSPRate = 0f;

	private void Awake()
	{
		_particleSys = GetDeepChildComponent<ParticleSystem>("DreamPartcileEffect");
		_particleSysSP = GetDeepChildComponent<ParticleSystem>("DreamParticleSPEffect");
		_particleSPRate = RATE_NORMAL;
	}

	//****パブリック*********

	public void SetActive(bool isSP)
	{
		_particleSys.gameObject.SetActive(!isSP);
		_particleSysSP.gameObject.SetActive(isSP);

		// The special rate is reset even when the normal effect is chosen, so a later switch
		// starts from 4.
		_particleSPRate = RATE_NORMAL;
		// Emission is a struct copy, so the changed rate curve has to be assigned back to take
		// effect.
		var par = _particleSysSP.emission;
		var mcrv = par.rate;
		mcrv.constantMax = _particleSPRate;
		par.rate = mcrv;
	}

	// particle数を増やす
	private static readonly float RATE_ADD    = 0.5f;
	private static readonly float RATE_NORMAL = 4.0f;
	private static readonly float RATE_MAX    = 14.0f;
	public void AddParticle()
	{
		// From 4 in steps of 0.5 the rate reaches 14 after 20 calls; later calls change nothing.
		if( _particleSPRate < RATE_MAX )
		{
			_particleSPRate += RATE_ADD;
			var par  = _particleSysSP.emission;
			var mcrv = par.rate;
			mcrv.constantMax = _particleSPRate;
			par.rate = mcrv;
		}
	}
}
