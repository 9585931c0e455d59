/*
 * Each frame orbits the child "gds_0103_test" around this object's up axis at 30 degrees a second
 * and spins it at 12.
 */
using UnityEngine;

public class test_AddScript : MonoBehaviour {

    public GameObject pan;
    public bool _return;
    public int count;

	// Use this for initialization
	void Start () {
        pan = transform.FindChild("gds_0103_test").gameObject;
	}

    void Update()
    {
        pan.transform.RotateAround(transform.position, transform.up, 30 * Time.deltaTime);
        pan.transform.Rotate(pan.transform.up, 12 * Time.deltaTime);
    }
}
