// Stand-in for the school's server (not the real one): the app's Mobile endpoints (api/services/app/Mobile/...).
namespace RenriRen.Server;

public static class MobileEndpoints
{
    const string Mobile = "api/services/app/Mobile/";

    class PushRegistrationInput
    {
        public string DeviceId { get; set; }
        public string DevicePlatform { get; set; }
        public bool IsLoggedIn { get; set; }
        public DateTime RegistrationCreate { get; set; }
        public DateTime RegistrationUpdate { get; set; }
        public string Token { get; set; }
        public long UserId { get; set; }
    }

    public static void Map(WebApplication app, School school)
    {
        app.MapPost(Mobile + "CreateOrUpdatePushNotificationRegistration", async (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = await Api.Body<PushRegistrationInput>(ctx);
            if (input.UserId != 0 && input.UserId != user.Id) throw new ApiException(403, "You can only register your own device");
            var row = school.PushRegistrations.FirstOrDefault(r => r.DeviceId == input.DeviceId && r.UserId == user.Id);
            if (row == null)
            {
                row = new PushRegistration { DeviceId = input.DeviceId, UserId = user.Id, Created = School.Now };
                school.PushRegistrations.Add(row);
            }
            row.Token = input.Token;
            row.DevicePlatform = input.DevicePlatform;
            row.IsLoggedIn = input.IsLoggedIn;
            row.Updated = School.Now;
            return Api.Ok();
        });
    }
}
