/*
 * Wraps the cloud user module's authenticate, create-or-authenticate and log-out calls, and
 * reports each result to a caller's delegate as a GCRetCode. Public entry points check the input,
 * build a request object and add it to the static list, which keeps it referenced until one of its
 * handlers removes it. Each request records at construction whether a Cloud instance exists. If
 * one does, handlers pass codes to Cloud's global event handler, log through Cloud and queue the
 * callback on the main thread; if not, they log through Unity and call back directly.
 */
using System.Net.Mail;
using System.Collections.Generic;
using DalviVex;


namespace Our
{
    public class CloudUserRequest
    {
        private const string TAG = "CloudDataRequest: ";

        // Thread-safe active requests container
        private static volatile List<CloudUserRequest> _ActiveRequests = new List<CloudUserRequest>();

        /// <summary>
        /// Never null after the public-facing constructors run, because a null callback is swapped
        /// for an empty delegate; handlers therefore invoke it without checking.
        /// </summary>
        private CloudUserRequest.UserRequestResponseDelegate UserRequestResponse = null;

        /// <summary>
        /// Fixed once at construction; every handler branches on this flag instead of asking
        /// Cloud.Get() again.
        /// </summary>
        private bool _ApplicationIsPlaying = false; // Considered playing if Cloud is instanced.
        /// <summary>
        /// Keeps the Email default for requests built without a login type, as LogOut does; only
        /// AuthenticateResponseHandler reads it.
        /// </summary>
        private GCLogInType _LoginType = GCLogInType.GCLogInType_Email;

        private CloudUserRequest()
        {}

        private CloudUserRequest(CloudUserRequest.UserRequestResponseDelegate callback)
        {
            // Swapping in a no-op delegate here lets a caller pass null and still get a request
            // that completes normally.
            UserRequestResponse = callback ?? delegate { };
            _ApplicationIsPlaying = (Cloud.Get() != null);
        }

        private CloudUserRequest(GCLogInType loginType, CloudUserRequest.UserRequestResponseDelegate callback)
        {
            _LoginType = loginType;
            UserRequestResponse = callback ?? delegate { };
            _ApplicationIsPlaying = (Cloud.Get() != null);
        }

        
        /// <summary>
        /// Normalises the token, validates the user id, registers a request, then hands the module
        /// a response handler for success and an event handler for errors.
        /// </summary>
        public static void Authenticate(GCLogInType loginType, string userID, string accessToken, CloudUserRequest.UserRequestResponseDelegate callback)
        {
            // Anonymous devices accounts will not have access tokens.
            if (accessToken == null)
                accessToken = string.Empty;

            // Check parameters.
            GCRetCode result = CheckParameters(loginType, userID, accessToken);

            // On invalid input the callback, if any, runs at once on the calling thread; no
            // request object is created or registered.
            if (result != GCRetCode.GCRetCode_Success)
            {
                if (callback != null)
                    callback.Invoke(result);

                return;
            }

            // Active requests should keep a reference to the created object.
            CloudUserRequest request = new CloudUserRequest(loginType, callback);
            // Registered before any network call, so the handler that later removes it always
            // finds it; the lock guards the shared list against handlers running on other threads.
            lock (_ActiveRequests) _ActiveRequests.Add(request);

            // If we are in the engine, log through the Cloud and check the connection.
            if (Cloud.Get())
            {
                Cloud.Get().Log(TAG + "Authenticating [" + loginType + "] user [" + userID + "] with access token [***]");

                // With no connection the module is never called; the Timeout code goes through the
                // normal failure handler, which also notifies GlobalEventHandler, calls back and
                // unregisters.
                if (!Cloud.Get().HasNeworkConnection())
                {
                    request.AuthenticateEventHandler(GCRetCode.GCRetCode_Timeout, "No internet connection.");
                    return;
                }
            }
            else
            {
                UnityEngine.Debug.Log(TAG + "Authenticating [" + loginType + "] user [" + userID + "] with access token [***]");
            }

            // Success arrives in AuthenticateResponseHandler and failures in
            // AuthenticateEventHandler, both on this same request object.
            QuanolixCloud.GetUserModule().Authenticate(loginType, userID, accessToken, request.AuthenticateResponseHandler, request.AuthenticateEventHandler);
        }
        
        
        /// <summary>
        /// Same flow as Authenticate, but it calls CreateOrAuthenticate and logs at warning level;
        /// success still lands in AuthenticateResponseHandler, so the new or existing user is
        /// stored the same way.
        /// </summary>
        public static void CreateOrAuthenticate(GCLogInType loginType, string userID, string accessToken, CloudUserRequest.UserRequestResponseDelegate callback)
        {
            // Anonymous devices accounts will not have access tokens.
            if(accessToken == null)
                accessToken = string.Empty;

            // Check parameters.
            GCRetCode result = CheckParameters(loginType, userID, accessToken);

            if (result != GCRetCode.GCRetCode_Success)
            {
                if (callback != null)
                    callback.Invoke(result);

                return;
            }

            // Active requests should keep a reference to the created object.
            CloudUserRequest request = new CloudUserRequest(loginType, callback);
            lock (_ActiveRequests) _ActiveRequests.Add(request);

            // If we are in the engine, log through the Cloud and check the connection.
            if (Cloud.Get())
            {
                Cloud.Get().LogWarning(TAG + "Creating or authenticating [" + loginType + "] user [" + userID + "] with access token [***]");

                if (!Cloud.Get().HasNeworkConnection())
                {
                    request.CreateOrAuthenticateEventHandler(GCRetCode.GCRetCode_Timeout, "No internet connection.");
                    return;
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning(TAG + "Creating or authenticating [" + loginType + "] user [" + userID + "] with access token [***]");
            }

            QuanolixCloud.GetUserModule().CreateOrAuthenticate(loginType, userID, accessToken, request.AuthenticateResponseHandler, request.CreateOrAuthenticateEventHandler);
        }
        
        
        /// <summary>
        /// No parameter or connection checks are made here; any failure comes back through
        /// LogOutEventHandler.
        /// </summary>
        public static void LogOut(CloudUserRequest.UserRequestResponseDelegate callback)
        {
            // Active requests should keep a reference to the created object.
            CloudUserRequest request = new CloudUserRequest(callback);
            lock (_ActiveRequests) _ActiveRequests.Add(request);

            QuanolixCloud.GetUserModule().LogOut(request.LogOutEventHandler);
        }
        
        
        private static bool IsValidEmail(string email)
        {
		    try
            {
			    MailAddress addr = new MailAddress(email);
			    return addr.Address == email;
		    }
            catch
            {
			    return false;
		    }
	    }


        /// <summary>
        /// The access token is never examined. An empty user id fails for every login type; the
        /// email format check applies only to GCLogInType_Email, so e.g. a device id "abc" passes
        /// for other types but fails for Email.
        /// </summary>
        private static GCRetCode CheckParameters(GCLogInType loginType, string userID, string accessToken)
        {
            // Check that user id provided is OK.
            if (string.IsNullOrEmpty(userID))
            {
                if (Cloud.Get())
                    Cloud.Get().LogError(TAG + "Invalid user id.");
                else
                    UnityEngine.Debug.LogError(TAG + "Invalid user id.");

                return GCRetCode.GCRetCode_Invalid_Request;
            }

            // Make sure email is correct. When not, player could be basically locked out of the game.
            if (loginType == GCLogInType.GCLogInType_Email)
            {
                // Verify that device email is correct.
                if (!IsValidEmail(userID))
                {
                    if (Cloud.Get())
                        Cloud.Get().LogError(TAG + "Invalid user id.");
                    else
                        UnityEngine.Debug.LogError(TAG + "Invalid user id.");

                    return GCRetCode.GCRetCode_Invalid_Request;
                }

                return GCRetCode.GCRetCode_Success;
            }

            return GCRetCode.GCRetCode_Success;
        }


        /// <summary>
        /// Finishes a request on any code: notifies the global handler, logs success or failure,
        /// calls back, then unregisters.
        /// </summary>
        private void CreateEventHandler(GCRetCode code, string message)
        {
            if (_ApplicationIsPlaying)
            {
                // Check for internet connection problems and other stuff.
                Cloud.Get().GlobalEventHandler(code, false);
            }

            // Log if OK otherwise.
            if (code == GCRetCode.GCRetCode_Success)
            {
                if (_ApplicationIsPlaying)
                    Cloud.Get().Log(TAG + "User created succeesfully.");
                else
                    UnityEngine.Debug.Log(TAG + "User created succeesfully.");
            }
            else
            {
                if (_ApplicationIsPlaying)
                    Cloud.Get().LogError(TAG + "Failed to create user. " + message);
                else
                    UnityEngine.Debug.LogError(TAG + "Failed to create user. " + message);
            }


            // Callback in main thread.
            if (_ApplicationIsPlaying)
            {
                // The lambda captures code and this, so the callback still runs after the request
                // has been taken out of the list below.
                ThreadingHelper.Get().QueueOnMainThread(delegate {
                    UserRequestResponse(code);
                });
            }
            else
            {
                UserRequestResponse(code);
            }

            // Finish and dispose object.
            lock (_ActiveRequests) _ActiveRequests.Remove(this);
        }


        private void RemoveEventHandler(GCRetCode code, string message)
        {
            if (_ApplicationIsPlaying)
            {
                // Check for internet connection problems and other stuff.
                Cloud.Get().GlobalEventHandler(code, false);
            }

            // Log if OK otherwise.
            if (code == GCRetCode.GCRetCode_Success)
            {
                if (_ApplicationIsPlaying)
                    Cloud.Get().Log(TAG + "User deleted succeesfully.");
                else
                    UnityEngine.Debug.Log(TAG + "User deleted succeesfully.");
            }
            else
            {
                if (_ApplicationIsPlaying)
                    Cloud.Get().LogError(TAG + "Failed to delete user. " + message);
                else
                    UnityEngine.Debug.LogError(TAG + "Failed to delete user. " + message);
            }


            // Callback in main thread.
            if (_ApplicationIsPlaying)
            {
                ThreadingHelper.Get().QueueOnMainThread(delegate {
                    UserRequestResponse(code);
                });
            }
            else
            {
                UserRequestResponse(code);
            }

            // Finish and dispose object.
            lock (_ActiveRequests) _ActiveRequests.Remove(this);
        }


        /// <summary>
        /// Builds the user from the raw response with the stored login type. AuthenticatedUser is
        /// set at once on the calling thread, while OnUserAuthenticated and then the caller's
        /// callback run later on the main thread.
        /// </summary>
        private void AuthenticateResponseHandler(string response)
        {
            CloudUser returnedUser = CloudUser.CreateFromAuthenticationResponse(_LoginType, response);

            // User was logged-in successfully.
            if (_ApplicationIsPlaying)
            {
                Cloud.Get().Log(TAG + "User [" + returnedUser.UserID + "] authenticated succeesfully.");

                // Store locally and save.
                Cloud.Get().AuthenticatedUser = returnedUser;

                // Callback in main thread.
                ThreadingHelper.Get().QueueOnMainThread(delegate {
                    if (Cloud.Get().OnUserAuthenticated != null)
                    {
                        Cloud.Get().OnUserAuthenticated();
                    }

                    UserRequestResponse(GCRetCode.GCRetCode_Success);
                });
            }
            else
            {
                UnityEngine.Debug.Log(TAG + "User [" + returnedUser.UserID + "] authenticated succeesfully.");
                UserRequestResponse(GCRetCode.GCRetCode_Success);
            }

            // Finish and dispose object.
            lock (_ActiveRequests) _ActiveRequests.Remove(this);
        }


        /// <summary>
        /// Only a non-success code finishes the request here; a success code leaves it registered,
        /// waiting for AuthenticateResponseHandler to complete it.
        /// </summary>
        private void AuthenticateEventHandler(GCRetCode code, string message)
        {
            if (_ApplicationIsPlaying)
            {
                // Check for internet connection problems and other stuff.
                Cloud.Get().GlobalEventHandler(code, false);
            }

            // Log if OK otherwise, and then dispose.
            if (code != GCRetCode.GCRetCode_Success)
            {
                if (_ApplicationIsPlaying)
                {
                    Cloud.Get().LogWarning(TAG + "User authentication failed. " + message);

                    // Callback in main thread.
                    ThreadingHelper.Get().QueueOnMainThread(delegate {
                        UserRequestResponse(code);
                    });
                }
                else
                {
                    UnityEngine.Debug.LogWarning(TAG + "User authentication failed. " + message);
                    UserRequestResponse(code);
                }

                // Finish and dispose object.
                lock (_ActiveRequests) _ActiveRequests.Remove(this);
            }
        }


        /// <summary>
        /// Mirrors AuthenticateEventHandler for CreateOrAuthenticate: failures call back and
        /// unregister, while success waits for the shared response handler.
        /// </summary>
        private void CreateOrAuthenticateEventHandler(GCRetCode code, string message)
        {
            if (_ApplicationIsPlaying)
            {
                // Check for internet connection problems and other stuff.
                Cloud.Get().GlobalEventHandler(code, false);
            }

            // Log if OK otherwise, and then dispose.
            if (code != GCRetCode.GCRetCode_Success)
            {
                if (_ApplicationIsPlaying)
                {
                    Cloud.Get().LogWarning(TAG + "User creation/authentication failed. " + message);

                    // Callback in main thread.
                    ThreadingHelper.Get().QueueOnMainThread(delegate {
                        UserRequestResponse(code);
                    });
                }
                else
                {
                    UnityEngine.Debug.LogWarning(TAG + "User creation/authentication failed. " + message);
                    UserRequestResponse(code);
                }

                // Finish and dispose object.
                lock (_ActiveRequests) _ActiveRequests.Remove(this);
            }
        }


        /// <summary>
        /// Unlike the authenticate handlers, this finishes the request on both success and failure.
        /// </summary>
        private void LogOutEventHandler(GCRetCode code, string message)
        {
            if (_ApplicationIsPlaying)
            {
                // Check for internet connection problems and other stuff.
                Cloud.Get().GlobalEventHandler(code, false);
            }

            // Log if OK otherwise.
            if (code == GCRetCode.GCRetCode_Success)
            {
                if (_ApplicationIsPlaying)
                {
                    Cloud.Get().Log(TAG + "User logged out succeesfully.");

                    // OnUserLoggedOut is raised directly on the calling thread, before the
                    // caller's callback, which is queued for the main thread.
                    if (Cloud.Get().OnUserLoggedOut != null)
                    {
                        Cloud.Get().OnUserLoggedOut();
                    }

                    // Callback in main thread.
                    ThreadingHelper.Get().QueueOnMainThread(delegate {
                        UserRequestResponse(code);
                    });
                }
                else
                {
                    UnityEngine.Debug.Log(TAG + "User logged out succeesfully.");
                    UserRequestResponse(code);
                }
            }
            else
            {
                if (_ApplicationIsPlaying)
                {
                    Cloud.Get().LogError(TAG + "Failed to log out user. " + message);

                    // Callback in main thread.
                    ThreadingHelper.Get().QueueOnMainThread(delegate {
                        UserRequestResponse(code);
                    });
                }
                else
                {
                    UnityEngine.Debug.LogError(TAG + "Failed to log out user. " + message);
                    UserRequestResponse(code);
                }
            }

            // Finish and dispose object.
            lock (_ActiveRequests) _ActiveRequests.Remove(this);
        }
        
        
        /// <summary>
        /// Receives GCRetCode_Success or the failing code, such as GCRetCode_Invalid_Request from
        /// validation or GCRetCode_Timeout when there is no connection.
        /// </summary>
        public delegate void UserRequestResponseDelegate(GCRetCode code);
    }
}
