// Stand-in for the billing SDK's MiSDKProcessor: billing is not rebuilt; every purchase answers unpaid
// and grants nothing.
using UnityEngine;

public class MiSDKProcessor : MonoBehaviour
{
	public void Billing(int item)
	{
		Debug.Log("Billing: item " + item + " unpaid");
	}
}
