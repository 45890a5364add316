/*
 * Runs Program.Main in-process with the console redirected into string writers, then checks the
 * exit code and printed text for the sample file and for a copy with one elevation removed.
 */
using System;
using System.IO;
using RunningStats;
using Xunit;

public class ProgramTests {
	static int run(string path, out string output, out string errors) {
		StringWriter stdout = new StringWriter(), stderr = new StringWriter();
		Console.SetOut(stdout);
		Console.SetError(stderr);
		int rc = Program.Main(new[] { path });
		output = stdout.ToString();
		errors = stderr.ToString();
		return rc;
	}

	[Fact]
	public void PrintsEachSegmentOfSample() {
		string output, errors;

		Assert.Equal(0, run("run.gpx", out output, out errors));
		Assert.Contains("Segment 1: 3 points, 146.2 m", output);
		Assert.Contains("Segment 2: 2 points, 114.5 m", output);
		Assert.Contains("2026-05-01 07:00:40Z 51.5018 -0.1235 12.4 -1", output);
	}

	[Fact]
	public void RejectsPointWithoutElevation() {
		string path = Path.GetTempFileName();
		// Removing the single <ele> element makes that point invalid, so Main should stop with
		// exit code 1 and write the exception message to stderr.
		File.WriteAllText(path, File.ReadAllText("run.gpx").Replace("<ele>11.8</ele>", ""));
		string output, errors;

		Assert.Equal(1, run(path, out output, out errors));
		Assert.StartsWith("Could not read a valid elevation", errors);
		File.Delete(path);
	}
}
