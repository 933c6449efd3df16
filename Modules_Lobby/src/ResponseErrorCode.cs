/*
 * Server error payload pairing a message text with an ErrorCode value.
 */
namespace Modules_Lobby {
	public class ResponseErrorCode {
		
		public string message;
		
		public ErrorCode code;
		
	}
}
