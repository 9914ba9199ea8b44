/*
 * An attribute with no members, placed on helper fields of actions and restrictions.
 */
using System;

public class HelperAttribute : Attribute {

	public HelperAttribute() {
	}
}
