// Stand-in for the Braledor web service behind the add-in's BraledorService (IBraledorService):
// projects, their files (uploaded and downloaded through the SAS URLs it hands out), revit
// parameters, openings, notes, and the metrics, logs, support tickets and version notices it is
// sent. Everything is kept in memory and every answer comes from what it was sent. The caller is
// whoever the bearer token's email claim names (its signature is not checked): a project belongs to
// the user who created it, who alone is its collaborator.
// It also stands in for the sign-in service that the sign-in program SyvoVex.Auth calls over HTTPS
// (authorize with PKCE, token, logout): see MapSignIn.
// Start: dotnet run --project stubs/BraledorApi -- --urls "http://127.0.0.1:5080;https://127.0.0.1:5443"
using System;
using System.Collections.Generic;
using System.IO;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;

namespace BraledorApi
{
    public static class BraledorApiStandIn
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>Starts the stand-in on <paramref name="url"/> (e.g. http://127.0.0.1:0) and returns it running.</summary>
        public static WebApplication Start(string url)
        {
            var app = Build(new[] { "--urls", url });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        private static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var projects = new Dictionary<long, Project>();
            var uploads = new Dictionary<string, StoredFile>();
            var lists = new Dictionary<string, List<JsonElement>>();
            long nextId = 1;

            IResult WithProject(long id, Func<Project, IResult> answer)
            {
                lock (projects)
                {
                    return projects.TryGetValue(id, out var project) ? answer(project) : Results.NotFound(new { message = $"No project {id}" });
                }
            }

            app.MapGet("/projects", (HttpRequest request) =>
            {
                var caller = Caller(request);
                lock (projects) return Results.Ok(projects.Values.Select(p => p with { IsCollaborator = caller != null && caller == p.ContactEmail }).ToList());
            });
            app.MapPost("/projects", (Project sent, HttpRequest request) =>
            {
                lock (projects)
                {
                    var id = nextId++;
                    var project = new Project { Id = id, Name = sent.Name ?? $"Project {id}", CreatedOn = DateTime.UtcNow, ModifiedOn = DateTime.UtcNow, ContactEmail = Caller(request), OwnerName = Caller(request) };
                    projects[id] = project;
                    return Results.Ok(project);
                }
            });
            app.MapGet("/projects/{id:long}", (long id) => WithProject(id, p => Results.Ok(new
            {
                p.Id, p.Name, p.CreatedOn, p.ModifiedOn, p.LastSpecId, p.HasUsedRevit, p.Notes,
                FileCount = p.Files.Count, ParameterCount = p.Parameters.Count
            })));
            app.MapPut("/projects/{id:long}/has-used-revit", (long id) => WithProject(id, p => { p.HasUsedRevit = true; return Results.Ok(); }));
            app.MapPost("/projects/{id:long}/notes", (long id, Note note) => WithProject(id, p =>
            {
                if (string.IsNullOrWhiteSpace(note.Content)) return Results.BadRequest(new { message = "A note needs content" });
                p.Notes.Add(note.Content);
                p.ModifiedOn = DateTime.UtcNow;
                return Results.Ok();
            }));

            app.MapGet("/projects/{id:long}/files", (long id, string kind) =>
                WithProject(id, p => Results.Ok(p.Files.Where(f => kind == null || f.Kind == kind).ToList())));
            app.MapPost("/projects/{id:long}/files/sas", (long id, StoredFile sent, HttpRequest request) => WithProject(id, p =>
            {
                if (string.IsNullOrWhiteSpace(sent.FileName)) return Results.BadRequest(new { message = "A file needs a name" });
                var key = Guid.NewGuid().ToString("N");
                uploads[key] = new StoredFile { ProjectId = id, FileName = sent.FileName, Description = sent.Description, ModelName = sent.ModelName, Kind = sent.Kind ?? "public", Key = key };
                // The URL handed out is this service's own /blobs/{key} path, with no signature,
                // permissions or expiry in its query, unlike an Azure Blob Storage SAS URL, so the
                // key alone opens it for as long as the service runs.
                return Results.Ok(new { sent.FileName, SasUrl = SasUrl(request, key) });
            }));
            // Request headers are not read, so the x-ms-blob-type header that Azure Blob Storage
            // requires on a put is neither needed nor checked, and the content type sent is not
            // kept.
            app.MapPut("/blobs/{key}", (string key, HttpRequest request) =>
            {
                using var content = new MemoryStream();
                request.Body.CopyToAsync(content).GetAwaiter().GetResult();
                lock (projects) return WithProject(uploads.TryGetValue(key, out var file) ? file.ProjectId : 0, p =>
                {
                    if (file.Content == null)
                    {
                        file.Id = nextId++;
                        file.CreatedOn = DateTime.UtcNow;
                        p.Files.Add(file);
                    }
                    file.Content = content.ToArray();
                    return Results.Created();
                });
            });
            app.MapGet("/blobs/{key}", (string key) =>
            {
                // Content always comes back as application/octet-stream, whereas Azure Blob
                // Storage returns the content type stored with the blob.
                lock (projects) return uploads.TryGetValue(key, out var file) && file.Content != null ? Results.Bytes(file.Content, "application/octet-stream") : Results.NotFound();
            });
            app.MapGet("/projects/{id:long}/files/{fileId:long}/sas", (long id, long fileId, HttpRequest request) => WithProject(id, p =>
                p.Files.FirstOrDefault(f => f.Id == fileId) is { } file ? Results.Ok(new { file.FileName, SasUrl = SasUrl(request, file.Key) }) : Results.NotFound(new { message = $"No file {fileId}" })));
            app.MapPut("/projects/{id:long}/files/{fileId:long}/imported", (long id, long fileId) => WithProject(id, p =>
            {
                var file = p.Files.FirstOrDefault(f => f.Id == fileId);
                if (file == null) return Results.NotFound(new { message = $"No file {fileId}" });
                file.ImportedOn = DateTime.UtcNow;
                return Results.Ok();
            }));

            app.MapGet("/projects/{id:long}/revit-parameters", (long id) => WithProject(id, p => Results.Ok(p.Parameters)));
            app.MapPost("/projects/{id:long}/revit-parameters", (long id, RevitParameter sent) => WithProject(id, p =>
            {
                if (string.IsNullOrWhiteSpace(sent.ParameterId) || string.IsNullOrWhiteSpace(sent.ParameterName))
                    return Results.BadRequest(new { message = "A parameter needs an id and a name" });
                sent.Id = (int)nextId++;
                sent.ProjectId = (int)id;
                sent.CreatedOn = DateTime.UtcNow;
                p.Parameters.Add(sent);
                return Results.Ok(sent);
            }));
            app.MapPut("/projects/{id:long}/revit-parameters/{parameterId:int}", (long id, int parameterId, RevitParameter sent) => WithProject(id, p =>
            {
                var index = p.Parameters.FindIndex(r => r.Id == parameterId);
                if (index < 0) return Results.NotFound(new { message = $"No parameter {parameterId}" });
                sent.Id = parameterId;
                sent.ProjectId = (int)id;
                sent.CreatedOn = p.Parameters[index].CreatedOn;
                p.Parameters[index] = sent;
                return Results.Ok(sent);
            }));
            app.MapDelete("/projects/{id:long}/revit-parameters/{parameterId:int}", (long id, int parameterId) => WithProject(id, p =>
                p.Parameters.RemoveAll(r => r.Id == parameterId) > 0 ? Results.Ok() : Results.NotFound(new { message = $"No parameter {parameterId}" })));

            app.MapGet("/projects/{id:long}/openings", (long id, long? specId) => WithProject(id, p => Results.Ok(p.Openings)));
            app.MapPost("/projects/{id:long}/openings", (long id, JsonElement opening) => WithProject(id, p => { p.Openings.Add(opening); return Results.Ok(); }));

            // What the add-in only reports (and the version notices it reads) is kept in plain lists.
            foreach (var name in new[] { "metrics", "logs", "support-tickets", "versions" })
            {
                lists[name] = new List<JsonElement>();
                app.MapGet("/" + name, () => { lock (projects) return Results.Ok(lists[name]); });
                app.MapPost("/" + name, (JsonElement sent) => { lock (projects) lists[name].Add(sent); return Results.Ok(); });
            }

            MapSignIn(app);
            return app;
        }

        /// <summary>
        /// The sign-in service: whoever gives an email on its sign-in page (or as login_hint) is signed in, with the user
        /// type and roles of the SignIn:UserType and SignIn:Roles settings. Codes and refresh tokens are kept in memory;
        /// tokens are JWTs signed with a key made at start.
        /// </summary>
        private static void MapSignIn(WebApplication app)
        {
            // The key is symmetric and never published, so nothing outside can check these tokens'
            // signatures, whereas an OpenID Connect provider publishes its signing keys for
            // clients to verify.
            var credentials = new SigningCredentials(new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32)), SecurityAlgorithms.HmacSha256);
            var codes = new Dictionary<string, SignIn>();
            var refreshTokens = new Dictionary<string, SignIn>();
            var userIds = new Dictionary<string, int>();
            string NewSecret() => Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));

            app.MapGet("/authorize", (HttpRequest request) =>
            {
                var q = request.Query;
                if (string.IsNullOrEmpty(q["login_hint"]))
                {
                    var fields = string.Concat(q.Select(p => $"<input type='hidden' name='{WebUtility.HtmlEncode(p.Key)}' value='{WebUtility.HtmlEncode(p.Value)}'>"));
                    return Results.Content($"<form>{fields}Email <input name='login_hint'> <button>Sign in</button></form>", "text/html");
                }
                // Every client_id and redirect_uri is accepted as sent, where an OAuth
                // authorization server accepts only registered ones; response_type and
                // code_challenge_method are not read, and the verifier is later checked as S256
                // only.
                var signIn = new SignIn { Email = q["login_hint"], ClientId = q["client_id"], RedirectUri = q["redirect_uri"], CodeChallenge = q["code_challenge"], Audience = q["audience"], Scope = q["scope"], Nonce = q["nonce"] };
                var code = NewSecret();
                lock (codes) codes[code] = signIn;
                // The state parameter is added to the redirect even when none was sent, as an
                // empty value, whereas OAuth returns it only when the request carried one.
                return Results.Redirect($"{signIn.RedirectUri}?code={code}&state={Uri.EscapeDataString(q["state"].ToString())}");
            });

            app.MapPost("/oauth/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                SignIn signIn = null;
                lock (codes)
                {
                    if (form["grant_type"] == "authorization_code" && codes.Remove(form["code"].ToString(), out var coded) && coded.ClientId == form["client_id"] && coded.RedirectUri == form["redirect_uri"]
                        && Base64UrlEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"].ToString()))) == coded.CodeChallenge)
                    {
                        signIn = coded;
                        refreshTokens[signIn.RefreshToken = NewSecret()] = signIn;
                        if (!userIds.ContainsKey(signIn.Email)) userIds[signIn.Email] = userIds.Count + 1;
                    }
                    else if (form["grant_type"] == "refresh_token" && refreshTokens.TryGetValue(form["refresh_token"].ToString(), out var refreshed) && refreshed.ClientId == form["client_id"])
                    {
                        signIn = refreshed;
                    }
                }
                if (signIn == null)
                {
                    return Results.BadRequest(new { error = "invalid_grant" });
                }

                var claims = new List<Claim> { new("sub", $"auth0|{userIds[signIn.Email]}"), new("email", signIn.Email), new("name", signIn.Email), new("http://sydero.com/claims/user_id", userIds[signIn.Email].ToString()) };
                if (app.Configuration["SignIn:UserType"] is { } userType) claims.Add(new("http://sydero.com/claims/user_type", userType));
                if (app.Configuration["SignIn:Roles"] is { } roles) claims.Add(new("http://sydero.com/claims/roles", roles));
                string Jwt(string audience, IEnumerable<Claim> tokenClaims) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
                    $"https://{request.Host}/", audience, tokenClaims, DateTime.UtcNow, DateTime.UtcNow.AddHours(1), credentials));
                return Results.Json(new Dictionary<string, object>
                {
                    ["access_token"] = Jwt(signIn.Audience, claims),
                    ["id_token"] = Jwt(signIn.ClientId, claims.Append(new Claim("nonce", signIn.Nonce ?? string.Empty))),
                    ["refresh_token"] = signIn.RefreshToken,
                    ["scope"] = signIn.Scope,
                    ["token_type"] = "Bearer",
                    ["expires_in"] = 3600,
                });
            });

            app.MapGet("/logout", (string returnTo) => Results.Redirect(returnTo));
        }

        private static string Caller(HttpRequest request) =>
            request.Headers.Authorization.ToString() is { } header && header.StartsWith("Bearer ")
                ? new JwtSecurityTokenHandler().ReadJwtToken(header.Substring("Bearer ".Length)).Claims.FirstOrDefault(c => c.Type == "email")?.Value
                : null;

        private static string SasUrl(HttpRequest request, string key) => $"{request.Scheme}://{request.Host}/blobs/{key}";

        private class SignIn
        {
            public string Email, ClientId, RedirectUri, CodeChallenge, Audience, Scope, Nonce, RefreshToken;
        }

        public record Project
        {
            public string OwnerName { get; set; }
            public string ContactEmail { get; set; }
            public bool IsCollaborator { get; set; }
            public long Id { get; set; }
            public string Name { get; set; }
            public long LastSpecId { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public bool HasUsedRevit { get; set; }
            [JsonIgnore] public List<string> Notes { get; } = new List<string>();
            [JsonIgnore] public List<StoredFile> Files { get; } = new List<StoredFile>();
            [JsonIgnore] public List<RevitParameter> Parameters { get; } = new List<RevitParameter>();
            [JsonIgnore] public List<JsonElement> Openings { get; } = new List<JsonElement>();
        }

        public class Note
        {
            public string Content { get; set; }
        }

        public class StoredFile
        {
            public long Id { get; set; }
            public string FileName { get; set; }
            public string Name => FileName;
            public string Description { get; set; }
            public string ModelName { get; set; }
            public string Kind { get; set; }
            public DateTime? CreatedOn { get; set; }
            public DateTime? ImportedOn { get; set; }
            [JsonIgnore] public long ProjectId { get; set; }
            [JsonIgnore] public string Key { get; set; }
            [JsonIgnore] public byte[] Content { get; set; }
        }

        public class RevitParameter
        {
            public int Id { get; set; }
            public int ProjectId { get; set; }
            public string ModelId { get; set; }
            public string ModelName { get; set; }
            public string MasterModelId { get; set; }
            public string ParameterId { get; set; }
            public string ParameterName { get; set; }
            public string ParameterType { get; set; }
            public int CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }
        }
    }
}
