// Stand-in for the main app's game numbering that Modules_Dummy names (not the app's code), global as the modules use it.
// GameApp: the game byte of the TCP packet header and of the proxy's 0x300A: Dummy's is 24 (Modules_Lobby GameProtocol.DUMMY,
// beside POKDENG 3, Pokdeng's own). Both modules read every game packet, so the 3 of Dummy's unused legacy sender would
// hand Dummy's table broadcasts (0xC002, 0xC004) to Pokdeng's decoder, which reads them out first.
// ProfileTypeForDiff: the game kind handed to the lobby's room profile window (its game names: 24 is Dummy).

public enum GameApp { Dummy = 24 }

public enum ProfileTypeForDiff { ReturnButton = 24 }
