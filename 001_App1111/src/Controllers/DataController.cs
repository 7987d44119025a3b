/*
 * Wraps every call the app makes to its remote data server. Each method builds a URL by appending
 * an action name to ServerUrl, usually posts form-encoded fields that include the string from
 * Helpers.GetAuthString, and turns the JSON reply into a model with Newtonsoft.Json. On a
 * non-success status or a caught exception, most methods return a preset default (an empty list, a
 * new object, "false", "", "0" or false) instead of throwing, so callers cannot tell a failure
 * from an empty answer. AuthenticateUser and PerformLogout also write Auth.txt through the
 * ISaveAndLoad dependency service, and token.txt holds the device registration token that
 * SendRegistrationToken sends and stores.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using App1111.Helpers;
using App1111.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace App1111.Controllers
{
    public static class DataController
    {
        /// <summary>
        /// Public and mutable, and shared by every method. Action names are appended with no
        /// separator, so the value must end with a slash: "GetClientsList" becomes ServerUrl +
        /// "GetClientsList".
        /// </summary>
        public static string ServerUrl = "https://app.example/Data/";

        /// <summary>
        /// Posts only the auth string and returns the client list from the reply body. If the body
        /// is the JSON literal null, Newtonsoft returns null rather than the empty list.
        /// </summary>
        public static async Task<List<Client2>> GetClients()
        {
            // This call sits outside the try, so an exception from GetAuthString reaches the
            // caller instead of producing the empty list.
            string authString = Helpers.Helpers.GetAuthString();
            List<Client2> clientsList = new List<Client2>();
            try
            {
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"authString", authString}};
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}GetClientsList");
                // ConfigureAwait(false) lets the rest of this method resume on any thread. Nothing
                // after the await touches UI objects, so no UI context is needed here.
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    // A non-success status skips this block and falls through to the final return
                    // with the still-empty list.
                    if (response.IsSuccessStatusCode)
                    {
                        clientsList = JsonConvert.DeserializeObject<List<Client2>>(
                            await response.Content.ReadAsStringAsync());
                        return clientsList;
                    }
                }
            }
            catch (Exception e)
            {
                // Network errors, a malformed URI and bad JSON all land here and yield the empty
                // list.
                return clientsList;
            }

            return clientsList;
        }

        /// <summary>
        /// The only list fetch that uses GET and sends no auth string, so the schedule it returns
        /// does not depend on the signed-in user.
        /// </summary>
        public static async Task<List<Appointment>> GetCalenderEvents()
        {
            List<Appointment> lstAppointments = new List<Appointment>();
            try
            {
                var client = new HttpClient();
                Uri uri = new Uri($"{ServerUrl}PopulateScheduleClasses");
                using (var response =
                    await client.GetAsync(uri).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        lstAppointments =
                            JsonConvert.DeserializeObject<List<Appointment>>(
                                await response.Content.ReadAsStringAsync());
                        return lstAppointments;
                    }
                }
            }
            catch (Exception e)
            {
                return lstAppointments;
            }

            return lstAppointments;
        }

        /// <summary>
        /// Same shape as GetClients, except GetAuthString is called inside the try, so its failures
        /// also produce the empty list.
        /// </summary>
        public static async Task<List<Appointment>> GetPtEvents()
        {
            List<Appointment> lstAppointments = new List<Appointment>();
            try
            {
                string authString = Helpers.Helpers.GetAuthString();

                var dict = new Dictionary<string, string>
                    {{"authString", authString}};
                var content = new FormUrlEncodedContent(dict);
                var client = new HttpClient();
                Uri uri = new Uri($"{ServerUrl}GetPtSessionsList");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        lstAppointments =
                            JsonConvert.DeserializeObject<List<Appointment>>(
                                await response.Content.ReadAsStringAsync());
                        return lstAppointments;
                    }
                }
            }
            catch (Exception e)
            {
                return lstAppointments;
            }

            return lstAppointments;
        }

        /// <summary>
        /// The date string is forwarded as given, so its format is set by the caller and the
        /// server, not checked here. Both the date and the auth string go in one form body.
        /// </summary>
        public static async Task<List<SqlAppointment>> GetAllDayEvents(String date)
        {
            List<SqlAppointment> classesListDay = new List<SqlAppointment>();
            try
            {
                var client = new HttpClient();
                
                string authString = Helpers.Helpers.GetAuthString();
                var dict = new Dictionary<string, string>
                    {{"date", date}, {"authString", authString}};
                var content = new FormUrlEncodedContent(dict);
                Uri uri = new Uri($"{ServerUrl}GetListEventsPerDay");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        classesListDay =
                            JsonConvert.DeserializeObject<List<SqlAppointment>>(
                                await response.Content.ReadAsStringAsync());
                        return classesListDay;
                    }
                }
            }
            catch (Exception e)
            {
                return classesListDay;
            }

            return classesListDay;
        }
        
        /// <summary>
        /// Identical request to GetAllDayEvents but aimed at a different action. Both deserialize
        /// into SqlAppointment lists and fall back to an empty one.
        /// </summary>
        public static async Task<List<SqlAppointment>> GetListPtPerDay(String date)
        {
            List<SqlAppointment> classesListDay = new List<SqlAppointment>();
            try
            {
                string authString = Helpers.Helpers.GetAuthString();
                var dict = new Dictionary<string, string>
                    {{"date", date}, {"authString", authString}};
                var content = new FormUrlEncodedContent(dict);
                var client = new HttpClient();
                Uri uri = new Uri($"{ServerUrl}GetListPtPerDay");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        classesListDay =
                            JsonConvert.DeserializeObject<List<SqlAppointment>>(
                                await response.Content.ReadAsStringAsync());
                        return classesListDay;
                    }
                }
            }
            catch (Exception e)
            {
                return classesListDay;
            }

            return classesListDay;
        }

        /// <summary>
        /// Fetches raw bytes over GET, with the id in the query string: sqlId 42 gives
        /// "GetImage?sqlApointmentId=42" after ServerUrl.
        /// </summary>
        public static async Task<byte[]> GetImageFromServer(int sqlId)
        {
            try
            {
                var client = new HttpClient();
                Uri uri = new Uri($"{ServerUrl}GetImage?sqlApointmentId=" + sqlId);
                using (var response =
                    await client.GetAsync(uri)
                        .ConfigureAwait(false))
                {
                    // A non-success status falls through to the zero-length array at the end, so
                    // callers must handle empty image data.
                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsByteArrayAsync();
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the other methods, exceptions are logged to the console and rethrown, so
                // network failures reach the caller while bad statuses do not.
                Console.WriteLine(e);
                throw;
            }

            return new byte[0];
        }

        /// <summary>
        /// Books the class given by sqlApId. When position is null or empty, only two fields are
        /// sent. Otherwise a third field carrying position is added under the key shown.
        /// </summary>
        public static async Task<BookResult> PerformBooking(string sqlApId, string position = "")
        {
            // Returned unchanged when the request fails, so its field values come from
            // BookResult's own constructor.
            BookResult isBooked = new BookResult();
            try
            {
                var client = new HttpClient();
                // Assigned in exactly one of the two branches below, so it is never null when
                // posted.
                FormUrlEncodedContent content = null;
                if (String.IsNullOrEmpty(position))
                {
                    var dict = new Dictionary<string, string>
                        {{"authString", Helpers.Helpers.GetAuthString()}, {"classId", sqlApId}};
                    content = new FormUrlEncodedContent(dict);
                }
                else
                {
                    var dict = new Dictionary<string, string>
                    {
                        {"authString", Helpers.Helpers.GetAuthString()}, {"classId", sqlApId},
                        {"positon", position}
                    };
                    content = new FormUrlEncodedContent(dict);
                }

               

                Uri uri = new Uri($"{ServerUrl}PerformBooking");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        isBooked = JsonConvert.DeserializeObject<BookResult>(
                            await response.Content.ReadAsStringAsync());
                        return isBooked;
                    }
                }
            }
            catch (Exception e)
            {
                return isBooked;
            }

            return isBooked;
        }

        /// <summary>
        /// Mirrors PerformBooking without the position option, posting to the CancelBooking action
        /// and returning the server's BookResult or a new default one.
        /// </summary>
        public static async Task<BookResult> CancelBooking(string sqlApId)
        {
            BookResult isBooked = new BookResult();
            try
            {
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"authString", Helpers.Helpers.GetAuthString()}, {"classId", sqlApId}};
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}CancelBooking");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        isBooked = JsonConvert.DeserializeObject<BookResult>(
                            await response.Content.ReadAsStringAsync());
                        return isBooked;
                    }
                }
            }
            catch (Exception e)
            {
                return isBooked;
            }

            return isBooked;
        }

        /// <summary>
        /// Sends the start and end strings as given along with the auth string. The reply is read
        /// as a list of TrainerUser, and the empty list doubles as the failure result.
        /// </summary>
        public static async Task<List<TrainerUser>> GetAvailableTrainers(string startDate, string endDate)
        {
            List<TrainerUser> trainerUsers = new List<TrainerUser>();
            try
            {
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"startDate", startDate}, {"endDate", endDate}, {"authString", Helpers.Helpers.GetAuthString()}};
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}GetAvailableTrainers");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        trainerUsers = JsonConvert.DeserializeObject<List<TrainerUser>>(
                            await response.Content.ReadAsStringAsync());
                        return trainerUsers;
                    }
                }
            }
            catch (Exception e)
            {
                return trainerUsers;
            }

            return trainerUsers;
        }

        /// <summary>
        /// Returns a freshly constructed MembershipViewModel when the request fails, so callers get
        /// an object with constructor defaults instead of null in that case.
        /// </summary>
        public static async Task<MembershipViewModel> GetMembershipInfo()
        {
            MembershipViewModel membershipViewModel = new MembershipViewModel();
            try
            {
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"authString", Helpers.Helpers.GetAuthString()}};
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}GetMembershipInfo");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        membershipViewModel = JsonConvert.DeserializeObject<MembershipViewModel>(
                            await response.Content.ReadAsStringAsync());
                        return membershipViewModel;
                    }
                }
            }
            catch (Exception e)
            {
                return membershipViewModel;
            }

            return membershipViewModel;
        }

        /// <summary>
        /// Fetches the signed-in user's messages. Any failure yields an empty list, which looks the
        /// same as having no messages.
        /// </summary>
        public static async Task<List<MessageInfo>> GetUserMessages()
        {
            List<MessageInfo> messages = new List<MessageInfo>();
            try
            {
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"authString", Helpers.Helpers.GetAuthString()}};
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}GetUserMessages");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        messages =
                            JsonConvert.DeserializeObject<List<MessageInfo>>(await response.Content.ReadAsStringAsync());
                        return messages;
                    }
                }
            }
            catch (Exception e)
            {
                return messages;
            }

            return messages;
        }

        /// <summary>
        /// Posts the user name and password as plain form fields, with no auth string. The reply is
        /// deserialized into MobUser whether or not login succeeded.
        /// </summary>
        public static async Task<MobUser> AuthenticateUser(string userName, string userPass)
        {
            MobUser mobUser = new MobUser();
            try
            {
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"userName", userName}, {"pass", userPass}};
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}AuthenticateUser");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        mobUser =
                            JsonConvert.DeserializeObject<MobUser>(await response.Content.ReadAsStringAsync());
                        // Only an authenticated user is persisted. Otherwise control leaves the
                        // using block and the last return hands back the server's unauthenticated
                        // MobUser, not the fresh default.
                        if (mobUser.IsAuthenticated)
                        {
                            // The whole MobUser is stored as JSON. The save is awaited before the
                            // token is sent.
                            await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("Auth.txt",
                                JsonConvert.SerializeObject(mobUser));//DO NOT REMOVE/CHANGE THIS FILE NAME!!
                            // The stored token and Device.RuntimePlatform are sent to the server.
                            // SendRegistrationToken swallows its own errors, so a failed
                            // registration does not change the login result. A throw while loading
                            // token.txt goes to the catch below, which still returns the already
                            // authenticated mobUser.
                            await SendRegistrationToken(await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("token.txt"),Device.RuntimePlatform);
                            return mobUser;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Because mobUser may already hold the server's reply, an exception after
                // deserialization returns that reply rather than an empty user.
                return mobUser;
            }

            return mobUser;
        }

        /// <summary>
        /// Sends the schedule's dates, trainer and client ids plus the type string. The server's
        /// JSON string reply is returned as is.
        /// </summary>
        public static async Task<String> AddPtSchedule(PtSchedule ptSchedule, string type)
        {
            string isSucceed = "false";
            try
            {
                string authString = Helpers.Helpers.GetAuthString();
                var client = new HttpClient();
                // Built inside the try, so a null ptSchedule throws here, is caught, and the
                // method returns "false".
                var dict = new Dictionary<string, string>
                {
                    {"startDate", ptSchedule.StartDate}, {"endDate", ptSchedule.EndDate},
                    {"trainerId", ptSchedule.TrainerID}, {"clientId", ptSchedule.ClientID},
                    {"authString", authString}, {"type", type}
                };
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}AddPtSessions");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        isSucceed =
                            JsonConvert.DeserializeObject<String>(await response.Content.ReadAsStringAsync());
                        return isSucceed;
                    }
                }
            }
            catch (Exception e)
            {
            }

            return isSucceed;
        }

        /// <summary>
        /// Forwards cmdParam unchanged to the server. On any failure it returns an empty string,
        /// unlike AddPtSchedule, which defaults to "false".
        /// </summary>
        public static async Task<String> UpdatePtSession(string cmdParam)
        {
            string isSucceed = "";
            try
            {
                string authString = Helpers.Helpers.GetAuthString();
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"cmdParam", cmdParam}, {"authString", authString}};
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}UpdatePtSession");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        isSucceed =
                            JsonConvert.DeserializeObject<String>(await response.Content.ReadAsStringAsync());
                        return isSucceed;
                    }
                }
            }
            catch (Exception e)
            {
            }

            return isSucceed;
        }

        public static async Task<Boolean> PerformLogout()
        {
            bool isLogesOut = false;
            // Created before the try, but construction is the only step here that is not covered
            // by the catch.
            var client = new HttpClient();
            try
            {
                // Reads token.txt synchronously, unlike the async loads elsewhere, and sends it so
                // the server can match this device's token at logout.
                string tok = DependencyService.Get<ISaveAndLoad>().LoadText("token.txt");
                var dict = new Dictionary<string, string> {{"authString", Helpers.Helpers.GetAuthString()},{"token",tok}};
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}LogOut");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        isLogesOut =
                            JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
                        // Auth.txt is blanked only when the server confirms logout with true. A
                        // false reply or a failure leaves the stored user in place.
                        if (isLogesOut)
                        {
                            await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("Auth.txt", "");
                        }

                        return isLogesOut;
                    }
                }
            }
            catch (Exception e)
            {
                return isLogesOut;
            }

            // Reached only on a non-success status, giving the same false as a failed or refused
            // logout.
            return false;
        }


        /// <summary>
        /// Same request shape as GetMembershipInfo, posting only the auth string to the GetAboutUs
        /// action. It falls back to a new AboutUsModel.
        /// </summary>
        public static async Task<AboutUsModel> GetAboutUs()
        {
            AboutUsModel aboutUs = new AboutUsModel();
            try
            {
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"authString", Helpers.Helpers.GetAuthString()}};
                var content = new FormUrlEncodedContent(dict);
                Uri uri = new Uri($"{ServerUrl}GetAboutUs");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        aboutUs = JsonConvert.DeserializeObject<AboutUsModel>(
                            await response.Content.ReadAsStringAsync());
                        return aboutUs;
                    }
                }
            }
            catch (Exception e)
            {
                return aboutUs;
            }

            return aboutUs;
        }


        /// <summary>
        /// Registers the device token and platform name with the server. The caller gets no result,
        /// and every failure is swallowed by the empty catch.
        /// </summary>
        public static async Task SendRegistrationToken(string token,string devType)
        {
            try
            {
                string authString = Helpers.Helpers.GetAuthString();
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"token", token}, {"authString", authString}, { "devType", devType } };
                var content = new FormUrlEncodedContent(dict);
                Uri uri = new Uri($"{ServerUrl}SetRegToken");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // The reply body is read and then discarded. Only the success status
                        // matters here.
                        await response.Content.ReadAsStringAsync();
                        // The token is written to token.txt only after the server accepts it. When
                        // called from AuthenticateUser, this writes back the same token that was
                        // just loaded.
                        await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("token.txt", token);
                    }
                   
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Sends the feedback text under "feedbackMsg" and returns the server's boolean. Both a
        /// non-success status and an exception give false.
        /// </summary>
        public static async Task<bool> SubmitRegistration(string feedback)
        {
            bool serverResponse = false;
            try
            {
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"authString", Helpers.Helpers.GetAuthString()}, {"feedbackMsg", feedback}};
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}SubmitRegistration");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        serverResponse = JsonConvert.DeserializeObject<bool>(
                            await response.Content.ReadAsStringAsync());
                        return serverResponse;
                    }
                }
            }
            catch (Exception e)
            {
                return serverResponse;
            }

            return false;
        }

        /// <summary>
        /// Posts the message id, rating and trainer session id as strings, exactly as given. The
        /// server's JSON string is returned.
        /// </summary>
        public static async Task<string> SubmitRating(string msgId, string rating, string idPt)
        {
            // "0" is the result for a failed request or a non-success status. A caller cannot tell
            // it apart from a server reply of "0".
            string serverResponse = "0";
            try
            {
                var client = new HttpClient();
                var dict = new Dictionary<string, string>
                    {{"authString", Helpers.Helpers.GetAuthString()}, {"msgId", msgId},{"rating",rating},{"idPt",idPt}};
                var content = new FormUrlEncodedContent(dict);

                Uri uri = new Uri($"{ServerUrl}SetPtRating");
                using (var response =
                    await client.PostAsync(uri, content)
                        .ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        serverResponse = JsonConvert.DeserializeObject<String>(
                            await response.Content.ReadAsStringAsync());
                        return serverResponse;
                    }
                }
            }
            catch (Exception e)
            {
                return serverResponse;
            }

            return serverResponse;
        }
    }
}
