// Stand-in for the main app's game numbering that Modules_Dummy names (not the app's code), global as the modules use it.
// GameApp: the game byte of the TCP packet header and of the proxy's 0x300A. Not 3: that is Pokdeng's (PokdengSocket.cs:67),
// and both games read every game packet, keeping their own byte's; 24 is Dummy's game type in its table broadcasts.
// ProfileTypeForDiff: the game kind handed to the lobby's room profile window (its game names: 24 is Dummy).

public enum GameApp { Dummy = 24 }

public enum ProfileTypeForDiff { ReturnButton = 24 }
