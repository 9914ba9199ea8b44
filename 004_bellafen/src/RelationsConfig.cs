/*
 * Lists named relations, each with its own action names, plus a set of default action names.
 */
using System;

public class RelationsConfig : WightConfig
{
	[Serializable]
	public class RelationDefinition
	{
		public string name;

		public string[] actions;
	}

	public string[] defaultActions;

	public RelationDefinition[] relations;
}
