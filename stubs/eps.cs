// Stand-in for the store's purchase records: they answer unpaid (0) for every episode; only a test's own
// call may change records.
using UnityEngine;

public class eps : MonoBehaviour {
	public static int[] records = new int[5];

	public void getEps (){
		records.CopyTo (engine.Instance.epsD, 0);
	}
}
