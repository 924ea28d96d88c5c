/*
 * Cycles laser beams so that every two seconds one beam and its parent's box collider are switched
 * off while the others stay on, moving to the next beam each time.
 */
using UnityEngine;

public class OnOffLaseTrap : MonoBehaviour
{
    public GameObject[] laserBeams;

	private float timer;
	private int offLaserBeamIndex;

    // Use this for initialization
    void Start()
    {
		LaserOnOf();
    }

    void FixedUpdate()
    {
		if (timer >= 2f)
		{
			offLaserBeamIndex++;
			if (offLaserBeamIndex > laserBeams.Length)
			{
				offLaserBeamIndex = 0;
			}

			LaserOnOf();
			timer = 0f;
		}

		timer += Time.deltaTime;
    }

	void LaserOnOf()
	{
		for (int i = 0; i < laserBeams.Length; i++)
		{
			if(i == offLaserBeamIndex)
			{
				// The collider sits on the beam's parent, so every beam needs a parent with a
				// BoxCollider2D.
				laserBeams[i].transform.parent.gameObject.GetComponent<BoxCollider2D>().enabled = false;
				laserBeams[i].SetActive(false);
			}
			else
			{
				laserBeams[i].SetActive(true);
				laserBeams[i].transform.parent.gameObject.GetComponent<BoxCollider2D>().enabled = true;
			}
		}
	}
}
