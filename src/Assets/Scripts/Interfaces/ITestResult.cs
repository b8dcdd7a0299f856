/*
 * Read-only outcome of a UnityTest test: state, message, names, success flag, duration and stack
 * trace.
 */
using UnityEngine;
using UnityTest;

public interface ITestResult
{
	#region Properties
	TestResultState ResultState { get; }
	string Message { get; }
	bool Executed { get; }
	string Name { get; }
	string FullName { get; }
	bool IsSuccess { get; }
	double Duration { get; }
	string StackTrace { get; }    
	#endregion
}
