/*
 * Checks three rules of the client library. The first is which values AddParameterIfNotNull keeps
 * on a RestRequest and how it writes them. The second is that repeating a GetUserInfo call within
 * 30 s returns the earlier answer, unless that answer was an error. The third is that Login tries
 * again when the server accepts a connection and then closes it without replying. The cache test
 * talks to the server from SailPlay.Config. The retry test runs its own TCP listener on the
 * loopback address.
 */
using Awesome.Iiko.SailPlayClients.Clients;
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Extensions;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.Params;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Awesome.Iiko.SailPlayClients.Tests
{
    // The rules the clients rest on: how parameters are written, the 30 s cache of GETs, retries while no answer came.
    public class RulesTests
    {
        [Fact]
        public void RequestParametersLeaveOutNullAndNoneAndWriteDatesAndJson()
        {
            // Null and Gender.None are both expected to be left out. A DateTime keeps only its
            // date, an enum is written as its number, an array as JSON, and a UserIdParam key
            // under its snake_case name.
            var request = new RestRequest()
                .AddParameterIfNotNull("empty", (object)null)
                .AddParameterIfNotNull("date", (object)new DateTime(2020, 1, 2, 13, 45, 0))
                .AddParameterIfNotNull("none", (object)Gender.None)
                .AddParameterIfNotNull("sex", (object)Gender.Female)
                .AddParameterIfNotNull("codes", (object)new[] { "A1" })
                .AddParameterIfNotNull(new KeyValuePair<UserIdParam, object>(UserIdParam.OriginUserId, 5));

            // Assert.Equal compares the sequences in order, so parameters must stay in the order
            // they were added.
            Assert.Equal(
                new[] { "date=2020-01-02", "sex=2", "codes=[\"A1\"]", "origin_user_id=5" },
                request.Parameters.Select(item => $"{item.Name}={item.Value}"));
            Assert.Equal("\"cart\"", JsonConvert.SerializeObject(CalcParam.Cart));
        }

        [Fact]
        public void IdenticalGetWithin30SecondsComesFromCacheUnlessSailPlayAnsweredAnError()
        {
            var users = new UserClient(SailPlay.Config());
            var phone = SailPlay.NewPhone();
            // A fresh phone has no user yet, so this answer is an error, and errors are not
            // cached.
            Assert.Equal(ResponceStatus.Error, users.GetUserInfo(SailPlay.Phone(phone)).Data.Status);
            users.CreateUser(new Dictionary<UserIdParam, object> { [UserIdParam.UserPhone] = phone },
                new Dictionary<CreateUserParam, object> { [CreateUserParam.FirstName] = "Before" });
            Assert.Equal("Before", users.GetUserInfo(SailPlay.Phone(phone)).Data.FirstName); // "User not found" is asked again

            users.UpdateUser(SailPlay.Phone(phone), new Dictionary<UpdateUserParam, object> { [UpdateUserParam.FirstName] = "After" });

            // Same arguments within 30 s of the earlier call, so the cached "Before" comes back
            // even though the update has been made.
            Assert.Equal("Before", users.GetUserInfo(SailPlay.Phone(phone)).Data.FirstName);
            // A different history argument makes this a different request, so the cache is missed
            // and the updated name is read.
            Assert.Equal("After", users.GetUserInfo(SailPlay.Phone(phone), history: 0).Data.FirstName);
        }

        [Fact]
        public void SafeExecuteRetriesWhileNoAnswerCame()
        {
            // Port 0 lets the system pick a free port, which is then read back from LocalEndpoint
            // for the URL.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            var calls = 0;
            // The fake server runs in the background and is not awaited. It ends after it has
            // answered once.
            _ = Task.Run(() =>
            {
                while (true)
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        // The using block closes the first two connections at once, so Login gets
                        // no reply twice and only the third attempt is answered.
                        if (++calls < 3)
                            continue; // closed with no answer
                        var stream = client.GetStream();
                        var buffer = new byte[4096];
                        var request = "";
                        // The request is read until it ends with pin_code=3, the PinCode from the
                        // config below, so the reply is not written before the whole request has
                        // arrived.
                        while (!request.EndsWith("pin_code=3"))
                            request += Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                        var body = "{\"status\":\"ok\",\"token\":\"t\"}";
                        var answer = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}");
                        stream.Write(answer, 0, answer.Length);
                        return;
                    }
                }
            });

            try
            {
                var login = new LoginClient(new SailPlayConfig { Server = url, StoreDepartmentId = "1", StoreDepartmentKey = "2", PinCode = "3" }).Login();
                Assert.Equal("t", login.Data?.Token);
                // Three calls: two closed without a reply and one answered.
                Assert.Equal(3, calls);
            }
            finally
            {
                // Stopped in finally so the port is released even when an assertion fails.
                listener.Stop();
            }
        }
    }
}
