// Stand-in for the WeChat API (template messages, user remarks) and its access-token service,
// for runs and tests on this machine. Every answer is worked out from the request.
using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
var messages = new List<TemplateMessage>();
var remarks = new List<Remark>();
builder.Services.AddSingleton(messages);
builder.Services.AddSingleton(remarks);
var app = builder.Build();

var accessToken = Guid.NewGuid().ToString("N");
var authorization = "Bearer " + app.Configuration["AuthSetting:Token"];

IResult Answer(int errcode, string errmsg) => Results.Json(new { errcode, errmsg });

app.MapPost("/token", (HttpRequest request) =>
    request.Headers.Authorization == authorization ? Results.Json(accessToken) : Results.Unauthorized());

app.MapPost("/cgi-bin/message/template/send", (string access_token, TemplateMessage message) =>
{
    if (access_token != accessToken)
    {
        return Answer(40001, "invalid credential");
    }
    if (string.IsNullOrEmpty(message.touser))
    {
        return Answer(40003, "invalid openid");
    }
    if (string.IsNullOrEmpty(message.template_id))
    {
        return Answer(40037, "invalid template_id");
    }
    lock (messages)
    {
        messages.Add(message);
    }
    app.Logger.LogInformation("Template message: {Message}", JsonSerializer.Serialize(message));
    return Answer(0, "ok");
});

app.MapPost("/cgi-bin/user/info/updateremark", (string access_token, Remark remark) =>
{
    if (access_token != accessToken)
    {
        return Answer(40001, "invalid credential");
    }
    if (string.IsNullOrEmpty(remark.openid))
    {
        return Answer(40003, "invalid openid");
    }
    if (remark.remark?.Length > 30)
    {
        return Answer(47001, "remark is longer than 30 characters");
    }
    lock (remarks)
    {
        remarks.Add(remark);
    }
    app.Logger.LogInformation("Remark of {OpenId}: {Remark}", remark.openid, remark.remark);
    return Answer(0, "ok");
});

app.Run();

/// <summary>
/// A template message as posted; names are the JSON field names.
/// </summary>
public record TemplateMessage(string touser, string template_id, string url, Dictionary<string, TemplateData> data);

/// <summary>
/// One template field with its value and colour.
/// </summary>
public record TemplateData(string value, string color);

/// <summary>
/// A user remark as posted.
/// </summary>
public record Remark(string openid, string remark);

public partial class Program
{
}
