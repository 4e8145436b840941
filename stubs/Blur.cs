// Stand-in for the blur image effect, a renderer effect that is not rebuilt here: it only holds its size.
using UnityEngine;

public class Blur : MonoBehaviour {
	public float blurSize;
}
