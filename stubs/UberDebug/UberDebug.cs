// Stands for UberLogger's UberDebug. A working replacement written from the game's calls: a
// channel message goes to standard error as "[channel] message".
using System;

public static class UberDebug {
    public static void LogChannel(string channel, string message) {
        Console.Error.WriteLine("[" + channel + "] " + message);
    }
}
