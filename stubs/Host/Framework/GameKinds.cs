// Stand-in for the main app's game numbering that Modules_Dummy names (not the app's code), global as the modules use it.
// GameApp: the game byte of the TCP packet header and of the proxy's 0x300A (Dummy's own legacy sender writes 3).
// ProfileTypeForDiff: the game kind handed to the lobby's room profile window (its game names: 24 is Dummy).

public enum GameApp { Dummy = 3 }

public enum ProfileTypeForDiff { ReturnButton = 24 }
