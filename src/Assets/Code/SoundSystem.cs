/*
 * Plays the game's ambient and effect sounds. Init registers the static Singleton and re-rolls two
 * random volume factors every windVolumeScaleTime seconds. Update mixes the water and wind loops
 * from the player's distance to water and those factors. The remaining public methods respond to
 * gameplay events, playing clips on either the movement source or the one-shot FX source.
 */
using UnityEngine;

public class SoundSystem : ISystem {

    public static SoundSystem Singleton;

    public AudioSource AudioSource_PlayerMovment;
    public AudioSource AudioSource_PlayerFX;
    public AudioSource AudioSource_Water;
    public AudioSource AudioSource_Wind;

    public AudioClip SharkBeat1;
    public AudioClip SharkBeat2;
    public AudioClip TorchSwitch;
    public AudioClip WoodDestruction;
    public AudioClip HammerHit;
    public AudioClip ThrowGeneric;
    public AudioClip SoundRope;
    public AudioClip SoundPickupItem;
    public AudioClip SoundChangedActiveItem;
    public AudioClip SoundWalkingWood;
    public AudioClip SoundWalkingWater;
    public AudioClip SoundLandedWood;
    public AudioClip SoundLandedWater;

    public GroundType CurrentWalkingGroundType;

    /// <summary>
    /// At this distance dist_scale reaches 0: the water loop falls to its 0.1 floor and wind gets
    /// its full random factor.
    /// </summary>
    float maxDistToWater = 20;

    float nextWindRandomSoundScale = 0.5f;
    float windVolumeScaleTime = 2;

    float nextWaterRandomSoundScale = 0.5f;

    public override void Init()
    {
        Singleton = this;
        IsLoaded = true;
        // The repeating call is found by the method name as a string, so the string must match
        // GenerateNewRandomSoundScale.
        InvokeRepeating("GenerateNewRandomSoundScale", windVolumeScaleTime, windVolumeScaleTime);
    }

    void Update()
    {
        float dist;

        if (PlayerMovement.Singleton == null)
        {    
            // Without a player, the mix assumes 10 units from water, which gives a dist_scale of
            // 0.5.
            dist = 10;
        }
        else
        {
            dist = PlayerMovement.Singleton.GetDistToWater();
        }

        float dist_scale = 1 - dist / maxDistToWater;
       
        // At 5 units from water with a factor of 0.8, this gives (1-5/20)*0.8 = 0.6, inside the
        // 0.1 to 0.9 clamp.
        float water_target_volume = dist_scale * nextWaterRandomSoundScale;

        if(water_target_volume < 0.1f)
        {
            water_target_volume = 0.1f;
        }
        if(water_target_volume > 0.9f)
        {
            water_target_volume = 0.9f;
        }
        AudioSource_Water.volume = Mathf.Lerp(AudioSource_Water.volume, water_target_volume, 0.8f);

        float wind_target_volume = (1 - dist_scale) * nextWindRandomSoundScale;
        // Wind rises as water falls. The 0.6 factor is applied after the lerp, and wind is not
        // clamped.
        AudioSource_Wind.volume = Mathf.Lerp(AudioSource_Wind.volume, wind_target_volume, 0.5f) * 0.6f;

    }

    void GenerateNewRandomSoundScale()
    {
        nextWindRandomSoundScale = Random.Range(0.1f, 1f);
        nextWaterRandomSoundScale = Random.Range(0.6f, 1f);
    }

    public void OnPlayerWalking(GroundType type)
    {
        // A change of ground cuts the current footstep clip. For GroundType.None the method
        // returns before CurrentWalkingGroundType is updated.
        if (CurrentWalkingGroundType != type)
        {
            AudioSource_PlayerMovment.Stop();
        }

        if (type == GroundType.None)
        {
            return;
        }

        // A new step clip starts only after the previous one ends, with randomised volume and
        // pitch per step.
        if (AudioSource_PlayerMovment.isPlaying == false)
        {
            if (type == GroundType.WoodRaft)
            {
                AudioSource_PlayerMovment.clip = SoundWalkingWood;
                AudioSource_PlayerMovment.volume = Random.Range(0.4f, 0.6f);
                AudioSource_PlayerMovment.pitch = Random.Range(1.5f, 1.9f);
            }

            if(type == GroundType.Water)
            {
                AudioSource_PlayerMovment.clip = SoundWalkingWater;
                AudioSource_PlayerMovment.volume = Random.Range(0.4f, 0.6f);
                AudioSource_PlayerMovment.pitch = Random.Range(1.3f, 1.5f);
            }
            AudioSource_PlayerMovment.Play();
        }

        CurrentWalkingGroundType = type;
    }

    public void OnPlayerStoped()
    {
    }

    public void OnPlayerLanded(GroundType type)
    {
        if (type == GroundType.WoodRaft)
        {
            AudioSource_PlayerFX.PlayOneShot(SoundLandedWood, 1);
        }

        if(type == GroundType.Water)
        {
            AudioSource_PlayerFX.PlayOneShot(SoundLandedWater, 1);
        }
    }

    public void OnItemPickup()
    {
        AudioSource_PlayerFX.PlayOneShot(SoundPickupItem, 1);
    }

    public void OnChangedActiveItem()
    {
        AudioSource_PlayerFX.PlayOneShot(SoundChangedActiveItem, 1);
    }

    public void OnRopeSound()
    {
        AudioSource_PlayerFX.PlayOneShot(SoundRope, 1);
    }

    public void OnThrowGeneric()
    {
        AudioSource_PlayerFX.PlayOneShot(ThrowGeneric, 0.35f);
    }

    public void OnHammerHit()
    {
        AudioSource_PlayerFX.PlayOneShot(HammerHit, 1f);
    }

    public void OnWoodDestruction()
    {
        AudioSource_PlayerFX.PlayOneShot(WoodDestruction, 0.8f);
    }

    public void OnHurtFromShark()
    {
        // Range(0,100) returns 0 to 99, so 49 of those values pick SharkBeat1.
        if(Random.Range(0, 100) > 50)
        {
            AudioSource_PlayerFX.PlayOneShot(SharkBeat1, 0.8f);
        }
        else
        {
            AudioSource_PlayerFX.PlayOneShot(SharkBeat2, 0.8f);
        }
    }

    public void OnTorchSwitch()
    {
        AudioSource_PlayerFX.PlayOneShot(TorchSwitch, 1);
    }
}
