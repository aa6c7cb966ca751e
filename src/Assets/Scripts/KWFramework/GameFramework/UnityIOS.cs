/*
 * Three static methods, one taking a URL string; each returns immediately.
 */
using System;
using UnityEngine;

public class UnityIOS
{
    public static void LaunchWebUI( String _url )
    {
       
    }

	public static void ShowSpinner()
	{
	
	}

	public static void HideSpinner()
	{
	
	}
}
