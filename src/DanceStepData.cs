/*
 * Holds six string lists, posData_1 through posData_6, each created empty so a new instance never
 * has a null list; nothing here reads or fills them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dance step data.
/// </summary>
public class DanceStepData
{
	public List<string> posData_1 = new List<string>();
	public List<string> posData_2 = new List<string>();
	public List<string> posData_3 = new List<string>();
	public List<string> posData_4 = new List<string>();
	public List<string> posData_5 = new List<string>();
	public List<string> posData_6 = new List<string>();

	public DanceStepData()
	{}
}
