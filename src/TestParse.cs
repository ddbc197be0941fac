/*
 * Declares an empty MonoBehaviour that imports Parse but has no members.
 */
using UnityEngine;
using Parse;

public class TestParse : MonoBehaviour {
			
}
