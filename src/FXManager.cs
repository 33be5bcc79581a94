/*
 * Keeps a fixed pool of pre-built particle systems for each effect kind and replays them on
 * request. Awake builds the pools from the serialized counts and prefabs, lets theme overrides
 * replace prefabs, and saves each kind's start color and material. CreateFX then hands out pool
 * entries in rotation and restores those saved values before playing. Awake must run before any
 * CreateFX call.
 */
using UnityEngine;

public class FXManager : MonoBehaviour {
	
	/// <summary>
	/// Must equal the number of FXType members other than None, since every per-kind array is sized
	/// by it.
	/// </summary>
	private const int FX_COUNT = 12;
	public static FXManager instance;

	public int numSmallDustImpact;
	public GameObject smallDustImpactEffect;
	
	public int numCoinCollect;
	public GameObject coinCollectEffect;
	
	public int numFoliage;
	public GameObject foliageEffect;
	
	public int numTreeTrunk;
	public GameObject treeTrunkEffect;
	
	public int numFence;
	public GameObject fenceEffect;
	
	public int numGrass;
	public GameObject grassEffect;
	
	public int numSparks;
	public GameObject sparkEffect;
	
	public int numWaterSplash;
	public GameObject waterSplashEffect;
	
	public int numExplosion;
	public GameObject explosionEffect;
	
	public int numPrizeBurst;
	public GameObject prizeBurstEffect;
	
	public int numArmorBurst;
	public GameObject armorBurstEffect;

	public int numSnowballBurst;
	public GameObject snowballBurstEffect;


	private int[] currentEffectIndex;
	private ParticleSystem[][] effectPools;
	private Color[] particleStartColors;
	private Material[] particleStartMaterials;

	/// <summary>
	/// Members after None must keep the same order as the counts and prefabs arrays in Awake,
	/// because a member's value minus one is its slot; SmallDustImpact (1) maps to slot 0.
	/// </summary>
	public enum FXType {
		None,
		SmallDustImpact,
		CoinCollect,
		Foliage,		
		TreeTrunk,
		Fence,
		Grass,
		Spark,
		WaterSplash,
		Explosion,
		PrizeBurst,
		ArmorBreak,
		SnowballBurst
	}

	void Awake() {
		instance = this;

		// hack to make adding new effects easier
		int[] counts = { numSmallDustImpact, numCoinCollect, numFoliage, numTreeTrunk, numFence, numGrass, numSparks, numWaterSplash, numExplosion, numPrizeBurst, numArmorBurst, numSnowballBurst };
		GameObject[] prefabs = { smallDustImpactEffect, coinCollectEffect, foliageEffect, treeTrunkEffect, fenceEffect, grassEffect, sparkEffect, waterSplashEffect, explosionEffect, prizeBurstEffect, armorBurstEffect, snowballBurstEffect };

		BrakesThemeInfo theme = ThemeInfo.current as BrakesThemeInfo;

		// if we have fx overrides, set the prefabs in the array away from the default effects
		if (theme.fxOverrides != null) {
			foreach (var effectOverride in theme.fxOverrides) {
				// Uses the same value-minus-one mapping, so an override of type Spark (7) replaces
				// prefabs[6], and a later override of the same type wins.
				prefabs[(int)effectOverride.type - 1] = effectOverride.effect;
			}
		}

		GameObject fxHolder = new GameObject();
		fxHolder.name = "FX_Pool";
		effectPools = new ParticleSystem[FX_COUNT][];
		currentEffectIndex = new int[FX_COUNT];
		particleStartColors = new Color[FX_COUNT];
		particleStartMaterials = new Material[FX_COUNT];

		for (int j = 0; j < FX_COUNT; j++) {
			effectPools[j] = new ParticleSystem[counts[j]];

			for (int effect = 0; effect < counts[j]; effect++) {
				effectPools[j][effect] = GameObject.Instantiate(prefabs[j], Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
				effectPools[j][effect].gameObject.transform.parent = fxHolder.transform;
			}

			// Reads slot 0, so every count must be at least one.
			particleStartColors[j] = effectPools[j][0].main.startColor.color;
			particleStartMaterials[j] = effectPools[j][0].GetComponent<ParticleSystemRenderer>().material;
		}
	}

	public ParticleSystem CreateFX(FXType _type, Vector3 _pos, Quaternion _rot) {
		int effectIndex = (int)_type - 1;

		int currentIndex = currentEffectIndex[effectIndex];
		// With a pool of 3, successive calls use slots 0, 1, 2, 0, so the fourth call restarts the
		// oldest system even if it is still playing.
		currentEffectIndex[effectIndex] = (currentIndex + 1) % effectPools[effectIndex].Length;

		ParticleSystem fx = effectPools[effectIndex][currentIndex];
		fx.transform.position = _pos;
		fx.transform.rotation = _rot;
		var main = fx.main;
		// Restores the saved color and material so that changes a caller made during an earlier
		// use do not carry over.
		main.startColor = particleStartColors[effectIndex];
		fx.GetComponent<ParticleSystemRenderer>().material = particleStartMaterials[effectIndex];
		
		fx.gameObject.SetActive(true);
		fx.Clear();
		fx.Play();
		return fx;
	}

	public ParticleSystem CreateFX(FXType _type, Vector3 _pos, Quaternion _rot, Vector3 force) {
		ParticleSystem fx = CreateFX(_type, _pos, _rot);
		var velocity = fx.velocityOverLifetime;
		velocity.enabled = true;

		// MinMaxCurve is a struct, so each curve is copied, edited and then written back to the
		// module.
		var curves = new ParticleSystem.MinMaxCurve[] { velocity.x, velocity.y, velocity.z };

		for (int i = 0; i < 3; i++) {
			curves[i].constantMax = force[i];
		}

		velocity.x = curves[0];
		velocity.y = curves[1];
		velocity.z = curves[2];

		return fx;
	}

	public void ApplyInheritedVelocityToParticleSystem(ParticleSystem pSystem, Vector3 velocity) {
		var velocityModule = pSystem.velocityOverLifetime;
		var curve = new ParticleSystem.MinMaxCurve();

		curve.constantMax += velocity.x;
		velocityModule.x = curve;

		curve.constantMax = velocity.y;
		velocityModule.y = curve;

		curve.constantMax = velocity.z;
		velocityModule.z = curve;
	}
}
