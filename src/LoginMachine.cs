/*
 * Runs a device-based Parse login as a chain of four asynchronous steps: read the server setting
 * row and compare its version, sign up, log out, then log in. Each step's task continuation only
 * posts a ParseDoneEvent to the owning ParseNewPerspective, which feeds it back through OnEvent
 * from its Update. OnEvent starts the next step only when the event matches the current step.
 * Start must run first to arm the ten-second Timeout, and Update must be called every frame for
 * that timeout to end the run.
 */
using UnityEngine;
using System.Threading.Tasks;
using PubNubMessaging.Core;
using Parse;

public class LoginMachine
{
	
    /// <summary>
    /// False before Start and after any failure, completion or timeout; while false, OnEvent and
    /// Update return at once.
    /// </summary>
    bool activated;
	private enum STEPS { DO_VERSION_CHECK, DO_SIGN_UP, DO_LOGOUT, DO_LOGIN };
	Timeout timer;
	STEPS current;

	ParseNewPerspective main;

	public LoginMachine (ParseNewPerspective main)
	{
        this.main = main;
	}

	/// <summary>
	/// Calling Start again resets the step to the version check and starts a fresh timer.
	/// </summary>
	public void Start () {
		timer = new Timeout (10); // create 10 seconds timeout
        activated = true;
        current = STEPS.DO_VERSION_CHECK;
        VersionCheck();
	}

    void VersionCheck()
    {
        Debug.Log("Checking version differences...");
        var query = ParseObject.GetQuery(MultiplayerConst.Get.SERVER_SETTING_TABLE);
        // The continuation may run off Unity's main thread, so it only queues the event, and the
        // result is read later in OnEvent.
        query.GetAsync(MultiplayerConst.Get.SERVER_SETTING_ID).ContinueWith(t =>
        {
            main.QueueEvent(new ParseDoneEvent(EVENT_ID.VERSION_CHECK, t));
        });
    }

	void SignUp(){
		// Username and password are both the device identifier, and Login rebuilds the same pair,
		// so the later login targets the account created here.
		string deviceID = SystemInfo.deviceUniqueIdentifier;
		string password = SystemInfo.deviceUniqueIdentifier;
		var user = new ParseUser()
		{
			Username = deviceID,
			Password = password
		};
        Debug.Log("Signing up...");
		user.SignUpAsync().ContinueWith(t =>
        {
            main.QueueEvent(new ParseDoneEvent(EVENT_ID.SIGN_UP, t));
        });
	}

	void Logout(){
        Debug.Log("Logging out...");
        ParseUser.LogOutAsync().ContinueWith(t =>
        {
            main.QueueEvent(new ParseDoneEvent(EVENT_ID.LOGOUT, t));
        });
	}

	void Login(){
        string deviceID = SystemInfo.deviceUniqueIdentifier;
        string password = SystemInfo.deviceUniqueIdentifier;
        Debug.Log("Logging in...");
        ParseUser.LogInAsync(deviceID, password).ContinueWith(t =>
        {
            main.QueueEvent(new ParseDoneEvent(EVENT_ID.LOGIN, t));
        });
	}

	public void OnEvent(ParseDoneEvent e){
		if (!activated) {
			return;
		}
		switch (current) {
		case STEPS.DO_VERSION_CHECK:
			if (e.eventID == EVENT_ID.VERSION_CHECK) {
                // The cast matches the Task<ParseObject> returned by GetAsync in VersionCheck.
                Task<ParseObject> t = e.task as Task<ParseObject>;
                if (t.IsFaulted) {
                    Debug.LogError("LoginMachine Error!");
                    activated = false;
                } else {
                    ParseObject gameSetting = t.Result;
                    // A faulted query, a missing version column or a version that differs from the
                    // expected string each clear activated, so no further step runs.
                    if (gameSetting.ContainsKey(MultiplayerConst.Get.SERVER_VER_COL_NAME)) {
                        // compare version string
                        string actual_version = gameSetting.Get<string>(MultiplayerConst.Get.SERVER_VER_COL_NAME);
                        if (actual_version == MultiplayerConst.Get.EXPECTED_SERVER_VERSION) {
                            Debug.Log("Version check successful and valid!");
                        } else {
                            Debug.LogError("Version mismatch");
                            activated = false;
                        }
                    } else {
                        Debug.LogError("Version missing");
                        activated = false;
                    }
                }

				// Stops here when any check above cleared activated, so SignUp is never started.
				if (!activated) {
					break;
				}
				current = STEPS.DO_SIGN_UP;
                SignUp();
			}
			break;

		case STEPS.DO_SIGN_UP:
			// The sign-up task's outcome is not inspected, so the sequence moves on to logout
			// whatever the result.
			if (e.eventID == EVENT_ID.SIGN_UP) {
				current = STEPS.DO_LOGOUT;
				Logout ();
			}
			break;

		case STEPS.DO_LOGOUT:
			if (e.eventID == EVENT_ID.LOGOUT) {
				current = STEPS.DO_LOGIN;
				Login ();	
			}
			break;

		case STEPS.DO_LOGIN:
			if (e.eventID == EVENT_ID.LOGIN) {
				// Either outcome ends the machine; the result is only logged.
				if ((e.task as Task).IsFaulted) {
					Debug.LogError("LoginMachine Error!");
				} else {
					Debug.Log ("LoginMachine Completed Successfully!");
				}
				activated = false;
			}
			break;

		default:
			break;
		}
    }

    public void Update()
    {
		if (!activated) {
			return;
		}
		// The ten seconds run from Start and cover the whole sequence, not each step; once it
		// fires, later events are ignored by OnEvent.
		if (timer.HasTimeout ()) {
			activated = false;
            Debug.LogError ("LoginMachine Timeout!");
		}
    }


}
