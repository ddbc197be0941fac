public enum EVENT_ID {SIGN_UP, LOGOUT, SUCCESS, FAILURE, VERSION_CHECK, LOGIN}

public class ParseDoneEvent
{
   public EVENT_ID eventID;
   public object task;

    public ParseDoneEvent(EVENT_ID eventID, object task) {
        this.eventID = eventID;
        this.task = task;
    }
}
