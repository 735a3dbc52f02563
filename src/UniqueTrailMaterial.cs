using UnityEngine;

/// <summary>
/// This class is here because of material randomization in puppetmaster.
/// Not sure why, but when material for puppetmaster is randomized collector's trail is messed up.
/// (traln is sometimes visible sometimes not, also second call to display method makes it vissible)
/// here is instnace of given material for collector puppet
/// </summary>
public class UniqueTrailMaterial : MonoBehaviour {

    public Material SourceMaterial;
    /// <summary>
    /// Each trail gets its own copy of the material; the copy is destroyed with this object.
    /// </summary>
    private Material _clonedMaterial;

	// Use this for initialization
	void Start () {
        // instanciate clone and assign it in trail sorucce
        _clonedMaterial = Instantiate(SourceMaterial);
        TrailRenderer _trailRend = GetComponent<TrailRenderer>();
        _trailRend.material = _clonedMaterial;
	}

    void OnDestroy()
    {
        Destroy(_clonedMaterial);
        _clonedMaterial = null;
    }
}
