// The scene table: for each scene the root objects, their components and the references and values the jobs need.
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Start", BuildStart);
	}

	static void BuildStart()
	{
	}
}
