/*
 * Empty class with only a no-argument constructor and no members.
 */
using UnityEngine;

public class GarnorexAuthBinding_iOS
{
	public GarnorexAuthBinding_iOS(){
	}
}
