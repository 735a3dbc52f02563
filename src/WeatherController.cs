/*
 * Picks a weather type and plays it as scene objects plus looping and randomly timed sounds, all
 * run by coroutines. Start clears the type and calls TryChangeWeather, which chooses a type, stops
 * everything, and then calls PlayWeather. PlayWeather calls every setup method, but only the one
 * matching WeatherType activates anything, and a wind loop runs alongside. Coroutines are started
 * and stopped by name strings, so those names must match the method names for StopAll to halt
 * them. Heavy rain also schedules lightning flashes through a second coroutine that reads a shared
 * index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherController : MonoBehaviour 
{
    public List<string> NormalSounds;
    public List<string> FogSounds;
    public List<string> RainSounds;
    public List<string> HeavyRainSounds;

    public float NormalSoundsMinDelay = 5f;
    public float NormalSoundsMaxDelay = 10f;
    public float FogSoundsMinDelay = 5f;
    public float FogSoundsMaxDelay = 10f;
    public float RainSoundsMinDelay = 2f;
    public float RainSoundsMaxDelay = 10f;
    public float HeavyRainSoundsMinDelay = 2f;
    public float HeavyRainSoundsMaxDelay = 10f;

    public GameObject NormalObjects;
    public GameObject FogObjects;
    public GameObject RainObjects;
    public GameObject HeavyRainObjects;
    public GameObject DefaultObjects;

    /// <summary>
    /// Index into Lightnings of the latest strike, -1 before the first. PlayLightningsCoroutine
    /// writes it and LightningStrikeCoroutine reads it when it starts.
    /// </summary>
    private int _currentLightning = -1;
    public List<GameObject> Lightnings;
    public float LightningsMinDelay = 3f;
    public float LightningsMaxDelay = 10f;
    public float LightningMinX = -8f;
    public float LightningMaxX = 4f;

    /// <summary>
    /// Start resets this to None regardless of the Inspector value.
    /// </summary>
    public EWeatherType WeatherType = EWeatherType.None;

    private void Start()
    {
        WeatherType = EWeatherType.None;
        TryChangeWeather();
    }

    public void PlayWeather()
    {
        SetupSun();
        SetupNormal();
        SetupFog();
        SetupRain();
        SetupHeavyRain();

        // The wind loop runs with whichever type was chosen.
        StartCoroutine("PlayWindSoundCoroutine");
    }

    public void SetupSun()
    {
        // Sun has no scene objects and does not enable DefaultObjects; it only starts its sound
        // loop.
        bool isSetup = WeatherType == EWeatherType.Sun;
        if ( isSetup == true )
        {
            StartCoroutine("PlaySunSoundCoroutine");
        }
    }

    public void SetupNormal()
    {
        bool isSetup = WeatherType == EWeatherType.Normal;
        // A setup that is not selected switches its own objects off, so after all setups run only
        // the matching set is active. DefaultObjects is only ever turned on here; StopAll turns it
        // off.
        NormalObjects.SetActive(isSetup);
        if ( isSetup == true )
        {
            DefaultObjects.SetActive(true);
            StartCoroutine("PlayNormalSoundsCoroutine");
        }
    }

    public void SetupFog()
    {
        bool isSetup = WeatherType == EWeatherType.Fog;
        FogObjects.SetActive(isSetup);
        if ( isSetup == true )
        {
            DefaultObjects.SetActive(true);
            StartCoroutine("PlayFogSoundsCoroutine");
            // Fog runs both randomly timed one-shots and a continuous wind loop.
            StartCoroutine("PlayFogSoundCoroutine");
        }
    }

    private void SetupRain()
    {
        bool isSetup = WeatherType == EWeatherType.Rain;
        RainObjects.SetActive(isSetup);
        if ( isSetup == true )
        {
            DefaultObjects.SetActive(true);
            StartCoroutine("PlayRainSoundCoroutine");
            StartCoroutine("PlayRainSoundsCoroutine");
        }
    }

    private void SetupHeavyRain()
    {
        bool isSetup = WeatherType == EWeatherType.HeavyRain;
        HeavyRainObjects.SetActive(isSetup);
        if ( isSetup == true )
        {
            DefaultObjects.SetActive(true);
            StartCoroutine("PlayHeavyRainSoundCoroutine");
            StartCoroutine("PlayHeavyRainSoundsCoroutine");
            // Only heavy rain adds lightning.
            StartCoroutine("PlayLightningsCoroutine");
        }
    }

    public IEnumerator PlayRainSoundCoroutine()
    {
        // The length is read once. Each pass plays the sound and waits exactly that long, so the
        // sound repeats back to back until stopped.
        float time = MusicManager.GetSoundLength("Rain");

        while (true)
        {
            MusicManager.playSound("Rain");
            yield return new WaitForSeconds(time);
        }
    }

    public IEnumerator PlayHeavyRainSoundCoroutine()
    {
        float time = MusicManager.GetSoundLength("weather_strong_rain");
         
        while (true)
        {
            MusicManager.playSound("weather_strong_rain");
            yield return new WaitForSeconds(time);
        }
    }

    public IEnumerator PlayWindSoundCoroutine()
    {
        float time = MusicManager.GetSoundLength("Wind");

        while (true)
        {
            MusicManager.playSound("Wind");
            yield return new WaitForSeconds(time);
        }
    }

    public IEnumerator PlaySunSoundCoroutine()
    {
        float time = MusicManager.GetSoundLength("weather_sun");
        
        while (true)
        {
            MusicManager.playSound("weather_sun");
            yield return new WaitForSeconds(time);
        }
    }

    public IEnumerator PlayFogSoundCoroutine()
    {
        float time = MusicManager.GetSoundLength("weather_wind");

        while (true)
        {
            MusicManager.playSound("weather_wind");
            yield return new WaitForSeconds(time);
        }
    }

    public IEnumerator PlayNormalSoundsCoroutine()
    {
        List<string> allSounds = NormalSounds;
        float minDelay = NormalSoundsMinDelay;
        float maxDelay = NormalSoundsMaxDelay;

        bool work = true;
        string lastPlayed = string.Empty;

        while (work)
        {
            // The float Random.Range includes both ends, so the default waits are 5 to 10 seconds
            // before each pick.
            float time = Random.Range(minDelay, maxDelay);
            yield return new WaitForSeconds(time);

            // A fresh copy each round, so removing the last pick never changes the configured
            // list.
            List<string> sounds = new List<string>();

            for (int i = 0; i < allSounds.Count; i++)
            {
                sounds.Add(allSounds[i]);
            }

            // The last pick is excluded for one round only, and a play from a single remaining
            // candidate is not recorded. With {A, B}: A plays, the next round only B is left and
            // plays unrecorded, and then both are candidates again. A one-sound list plays that
            // sound every round.
            if ( lastPlayed != string.Empty )
            {
                sounds.Remove(lastPlayed);
                lastPlayed = string.Empty;
            }

            // An empty list ends the coroutine after its first wait.
            if ( sounds.Count == 0 )
            {
                work = false;
            }
            else if ( sounds.Count == 1 )
            {
                MusicManager.playSound(sounds[0]);
            }
            else
            {
                string sound = sounds[Random.Range(0, sounds.Count)];
                MusicManager.playSound(sound);
                lastPlayed = sound;
            }
        }
    }

    public IEnumerator PlayRainSoundsCoroutine()
    {
        // Same selection as PlayNormalSoundsCoroutine, over RainSounds with the rain delays of 2
        // to 10 seconds.
        List<string> allSounds = RainSounds;
        float minDelay = RainSoundsMinDelay;
        float maxDelay = RainSoundsMaxDelay;

        bool work = true;
        string lastPlayed = string.Empty;

        while (work)
        {
            float time = Random.Range(minDelay, maxDelay);
            yield return new WaitForSeconds(time);

            List<string> sounds = new List<string>();

            for (int i = 0; i < allSounds.Count; i++)
            {
                sounds.Add(allSounds[i]);
            }

            if ( lastPlayed != string.Empty )
            {
                sounds.Remove(lastPlayed);
                lastPlayed = string.Empty;
            }

            if ( sounds.Count == 0 )
            {
                work = false;
            }
            else if ( sounds.Count == 1 )
            {
                MusicManager.playSound(sounds[0]);
            }
            else
            {
                string sound = sounds[Random.Range(0, sounds.Count)];
                MusicManager.playSound(sound);
                lastPlayed = sound;
            }
        }
    }

    public IEnumerator PlayHeavyRainSoundsCoroutine()
    {
        // Same selection again, over HeavyRainSounds with its own delays.
        List<string> allSounds = HeavyRainSounds;
        float minDelay = HeavyRainSoundsMinDelay;
        float maxDelay = HeavyRainSoundsMaxDelay;

        bool work = true;
        string lastPlayed = string.Empty;

        while (work)
        {
            float time = Random.Range(minDelay, maxDelay);
            yield return new WaitForSeconds(time);

            List<string> sounds = new List<string>();

            for (int i = 0; i < allSounds.Count; i++)
            {
                sounds.Add(allSounds[i]);
            }

            if ( lastPlayed != string.Empty )
            {
                sounds.Remove(lastPlayed);
                lastPlayed = string.Empty;
            }

            if ( sounds.Count == 0 )
            {
                work = false;
            }
            else if ( sounds.Count == 1 )
            {
                MusicManager.playSound(sounds[0]);
            }
            else
            {
                string sound = sounds[Random.Range(0, sounds.Count)];
                MusicManager.playSound(sound);
                lastPlayed = sound;
            }
        }
    }

    public IEnumerator PlayFogSoundsCoroutine()
    {
        // Same selection again, over FogSounds with its own delays.
        List<string> allSounds = FogSounds;
        float minDelay = FogSoundsMinDelay;
        float maxDelay = FogSoundsMaxDelay;

        bool work = true;
        string lastPlayed = string.Empty;

        while (work)
        {
            float time = Random.Range(minDelay, maxDelay);
            yield return new WaitForSeconds(time);

            List<string> sounds = new List<string>();

            for (int i = 0; i < allSounds.Count; i++)
            {
                sounds.Add(allSounds[i]);
            }

            if ( lastPlayed != string.Empty )
            {
                sounds.Remove(lastPlayed);
                lastPlayed = string.Empty;
            }

            if ( sounds.Count == 0 )
            {
                work = false;
            }
            else if ( sounds.Count == 1 )
            {
                MusicManager.playSound(sounds[0]);
            }
            else
            {
                string sound = sounds[Random.Range(0, sounds.Count)];
                MusicManager.playSound(sound);
                lastPlayed = sound;
            }
        }
    }

    public IEnumerator PlayLightningsCoroutine()
    {
        // With no flash objects, the coroutine ends at once.
        if ( Lightnings.Count == 0 )
        {
            yield break;
        }

        // All flashes start hidden.
        for ( int i = 0; i < Lightnings.Count; i++ )
        {
            Lightnings[i].SetActive(false);
        }

        bool work = true;
        while (work)
        {
            float time = Random.Range(LightningsMinDelay, LightningsMaxDelay);
            yield return new WaitForSeconds(time);

            if ( Lightnings.Count == 1 )
            {
                _currentLightning = 0;
            }
            else
            {
                int next = 0;
                // Redraws until the index differs from the previous strike, so two or more objects
                // never strike twice in a row; with exactly one, index 0 repeats.
                do
                {
                    next = Random.Range(0, Lightnings.Count);
                } while (_currentLightning == next);
                
                _currentLightning = next;
            }

            // Each strike runs as its own coroutine and reads _currentLightning when it starts.
            StartCoroutine("LightningStrikeCoroutine");
        }
    }

    public IEnumerator LightningStrikeCoroutine()
    {
        GameObject obj = Lightnings[_currentLightning];
        Vector3 newPos = obj.transform.localPosition;
        // A random local x between LightningMinX and LightningMaxX, -8 to 4 by default.
        newPos.x = Random.Range(LightningMinX, LightningMaxX);
        obj.transform.localPosition = newPos;

        MusicManager.playSound("weather_strong_rain_thunder");

        int i = 0;
        // i takes 0, 1 and 2, giving three flashes of 0.1 s on and 0.1 s off, about 0.6 s in all.
        while (i <= 2)
        {
            obj.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            obj.SetActive(false);
            yield return new WaitForSeconds(0.1f);
            i++;
        }
    }

    public void StopAll()
    {
        StopCoroutine("PlaySoundsCoroutine");

        StopCoroutine("PlayWindSoundCoroutine");
        StopCoroutine("PlayRainSoundCoroutine");
        StopCoroutine("PlayRainSoundsCoroutine");
        
        StopCoroutine("PlayNormalSoundsCoroutine");
        StopCoroutine("PlaySunSoundCoroutine");

        StopCoroutine("PlayHeavyRainSoundCoroutine");
        StopCoroutine("PlayHeavyRainSoundsCoroutine");
        StopCoroutine("PlayLightningsCoroutine");

        StopCoroutine("PlayFogSoundsCoroutine");
        StopCoroutine("PlayFogSoundCoroutine");
        
        StopCoroutine("LightningStrikeCoroutine");

        // Moves each flash to world x 100 instead of deactivating it; the next strike sets local x
        // again.
        for (int i = 0; i < Lightnings.Count; i++)
        {
            Vector3 pos = Lightnings[i].transform.position;
            pos.x = 100f;
            Lightnings[i].transform.position = pos;
        }

        NormalObjects.SetActive(false);
        FogObjects.SetActive(false);
        RainObjects.SetActive(false);
        HeavyRainObjects.SetActive(false);
        DefaultObjects.SetActive(false);
    }

    /// <summary>
    /// Sun with all upgraded keeps the weather and restarts nothing, and Sun otherwise gets a
    /// random type. When not all upgraded, None gets a random type and any other type is kept. When
    /// all upgraded, any type other than Sun becomes Sun. The integer Random.Range(0, 4) excludes
    /// 4, so the pick is among enum values 0 to 3.
    /// </summary>
    public void TryChangeWeather()
    {
        bool isAllWeatherUpgraded = Singleton<GameManager>.Instance.Player.IsAllUpgraded();

        if ( WeatherType == EWeatherType.Sun )
        {
            if ( isAllWeatherUpgraded == true )
            {
                return;
            }

            WeatherType = (EWeatherType)(Random.Range(0, 4));
        }
        else if ( isAllWeatherUpgraded == false )
        {
            if ( WeatherType == EWeatherType.None )
            {
                WeatherType = (EWeatherType)(Random.Range(0, 4));
            }
            else
            {
                return;
            }
        }
        else
        {
            WeatherType = EWeatherType.Sun;
        }
        
        // Reached only when the type was set. Old coroutines, objects and all sounds are stopped
        // first, so none carry over into the new weather.
        StopAll();
        MusicManager.StopAllSounds();
        PlayWeather();
    }

    void OnDestroy()
    {
        // Stops the named coroutines and hides the weather objects when this object is destroyed.
        StopAll();
    }
}
