using System;

// The start of Monster Ball: `dotnet run --project host`, then typed commands on standard input.
public static class Program
{
	public static int Main(string[] args)
	{
		HostSession session = new HostSession(Console.In, Console.Out, Console.IsInputRedirected);
		session.Run();
		// the computer player thinks on its own thread: do not wait for it
		Environment.Exit(0);
		return 0;
	}
}
