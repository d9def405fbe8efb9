/*
 * Page type with no members beyond what TBasePage provides.
 */
using UnityEngine;
	
public class TPageGame : TBasePage
{
	
}
