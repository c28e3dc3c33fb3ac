// Stand-in for the app's REST back end (not available here): a minimal API bound to loopback that
// keeps members, profiles, devices, topic subscriptions and uploaded photos in memory, answers the
// catalogue from Dados.json and serves the files in Storage/ (blank images where none is kept).
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;

namespace ApiServer
{
    public class Membro
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string Email { get; set; }
        public string Senha { get; set; }
        public bool CadastroCompleto { get; set; }
        public List<object> Menus { get; set; } = new List<object>();
        public List<Perfil> Perfis { get; set; } = new List<Perfil>();
    }

    public record Perfil(int Id, int TipoPerfil);

    public record Login(string Email, string Senha);

    public record Cadastro(string Nome, string Email, string Password, string ConfirmPassword, string PerfilId);

    public record Topico(int UsuarioId, int TopicoId);

    /// <summary>
    /// O que o servidor guarda em memória.
    /// </summary>
    public static class Banco
    {
        public static readonly List<Membro> Membros = new List<Membro>();
        public static readonly Dictionary<int, JsonObject> Complementos = new Dictionary<int, JsonObject>();
        public static readonly List<JsonObject> Dispositivos = new List<JsonObject>();
        public static readonly HashSet<Topico> Topicos = new HashSet<Topico>();
        public static readonly List<string> Redefinicoes = new List<string>();
        public static readonly Dictionary<string, byte[]> Arquivos = new Dictionary<string, byte[]>();
    }

    public static class Program
    {
        static readonly string[] Perfis = { "Vendedor", "Lojista", "ArquitetoDesigner" };

        // A blank 1x1 PNG, answered for any image that Storage/ does not hold.
        static readonly byte[] ImagemEmBranco = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

        public static void Main(string[] args) => Criar(args).Run();

        public static WebApplication Criar(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            var dados = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Dados.json")));
            var storage = Path.Combine(AppContext.BaseDirectory, "Storage");
            var chave = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));

            app.MapPost("login", (Login login) =>
            {
                var membro = Banco.Membros.FirstOrDefault(m => m.Email == login.Email && m.Senha == login.Senha);
                if (membro == null)
                    return Erro(400, "E-mail ou senha inválidos.");

                var token = new JwtSecurityToken(
                    new JwtHeader(new SigningCredentials(chave, SecurityAlgorithms.HmacSha256)),
                    new JwtPayload
                    {
                        { ClaimTypes.Email, membro.Email },
                        { "Id", membro.Id.ToString() },
                        { "exp", DateTimeOffset.UtcNow.AddDays(30).ToUnixTimeSeconds() }
                    });
                return Ok(new { Token = new JwtSecurityTokenHandler().WriteToken(token) });
            });

            app.MapPost("Usuario", (Cadastro cadastro) =>
            {
                var tipo = Array.IndexOf(Perfis, cadastro.PerfilId) + 1;
                if (Banco.Membros.Any(m => m.Email == cadastro.Email))
                    return Erro(400, "E-mail já cadastrado.");
                if (string.IsNullOrEmpty(cadastro.Password) || cadastro.Password != cadastro.ConfirmPassword)
                    return Erro(400, "As senhas não conferem.");
                if (tipo == 0)
                    return Erro(400, "Perfil inválido.");

                // The account is active at once: no activation mail is sent.
                var id = Banco.Membros.Count + 1;
                Banco.Membros.Add(new Membro
                {
                    Id = id, Nome = cadastro.Nome, Email = cadastro.Email, Senha = cadastro.Password,
                    Perfis = { new Perfil(id, tipo) }
                });
                return Ok(new { });
            });

            app.MapPost("Usuario/RessetPassWd", (Login pedido) =>
            {
                if (Banco.Membros.All(m => m.Email != pedido.Email))
                    return Results.Json(new { Success = false, Errors = new[] { "E-mail não cadastrado." } });
                Banco.Redefinicoes.Add(pedido.Email);
                return Ok(new { });
            });

            app.MapGet("Usuario/Email/{email}", (string email) =>
            {
                var membro = Banco.Membros.FirstOrDefault(m => m.Email == email);
                return membro == null ? Erro(404, "Usuário não encontrado.") : Ok(membro);
            });

            app.MapGet("Usuario/Complemento/{id:int}", (int id) =>
            {
                if (!Banco.Complementos.TryGetValue(id, out var complemento))
                    return Erro(404, "Cadastro não encontrado.");
                var resposta = complemento.DeepClone().AsObject();
                resposta["Cidade"] = dados["Cidades"].AsArray().FirstOrDefault(c => (int)c["Id"] == (int)complemento["CidadeId"])?.DeepClone();
                if (complemento["SexoId"] != null)
                    resposta["Sexo"] = complemento["SexoId"].DeepClone();
                return Ok(resposta);
            });

            app.MapPost("Usuario/Complemento", (JsonObject complemento) =>
            {
                var id = (int)complemento["UsuarioId"];
                if (Banco.Complementos.ContainsKey(id))
                    return Erro(400, "Cadastro já existe.");
                Banco.Complementos[id] = complemento;
                return Ok(new { });
            });

            app.MapPut("Usuario/Complemento/{id:int}", (int id, JsonObject complemento) =>
            {
                if (!Banco.Complementos.ContainsKey(id))
                    return Erro(404, "Cadastro não encontrado.");
                Banco.Complementos[id] = complemento;
                return Ok(new { });
            });

            app.MapPost("Usuario/CompletarCadastro/{id:int}", (int id) =>
            {
                var membro = Banco.Membros.FirstOrDefault(m => m.Id == id);
                if (membro == null)
                    return Erro(404, "Usuário não encontrado.");
                membro.CadastroCompleto = true;
                return Ok(new { });
            });

            app.MapPost("Dispositivo", (JsonObject dispositivo) =>
            {
                Banco.Dispositivos.Add(dispositivo);
                return Ok(new { });
            });

            app.MapPost("TopicoUsuario", (Topico topico) =>
            {
                Banco.Topicos.Add(topico);
                return Ok(new { });
            });

            app.MapDelete("TopicoUsuario/{usuario:int}/{topico:int}", (int usuario, int topico) =>
                Banco.Topicos.Remove(new Topico(usuario, topico)) ? Ok(new { }) : Erro(404, "Tópico não encontrado."));

            app.MapGet("Banner/Ativos", () => dados["Banners"].AsArray().Where(b => (bool)b["Ativo"]));

            app.MapGet("GaleriaCategoria", () => Ok(dados["Categorias"]));

            app.MapGet("GaleriaItem", (HttpRequest request) => Ok(Itens(dados, request, null)));

            app.MapGet("GaleriaItem/ObterPorCategoria/{id:int}", (int id, HttpRequest request) => Ok(Itens(dados, request, id)));

            app.MapGet("Cidade", () => dados["Cidades"]);

            app.MapGet("Sorteio", () => Ok(dados["Sorteios"]));

            app.MapPost("Storage/Profile", async (HttpRequest request) =>
            {
                var arquivo = (await request.ReadFormAsync()).Files.FirstOrDefault();
                if (arquivo == null)
                    return Erro(400, "Nenhum arquivo enviado.");
                var nome = Guid.NewGuid().ToString("N") + Path.GetExtension(arquivo.FileName);
                var conteudo = new MemoryStream();
                await arquivo.CopyToAsync(conteudo);
                Banco.Arquivos["Profile/" + nome] = conteudo.ToArray();
                return Ok(new { NomeImagem = nome });
            }).DisableAntiforgery();

            app.MapGet("Storage/{**caminho}", (string caminho) =>
            {
                var extensao = Path.GetExtension(caminho).ToLowerInvariant();
                var tipo = extensao == ".pdf" ? "application/pdf" : "image/" + extensao.TrimStart('.');
                var arquivo = Path.GetFullPath(Path.Combine(storage, caminho));
                if (Banco.Arquivos.TryGetValue(caminho, out var conteudo))
                    return Results.Bytes(conteudo, tipo);
                if (arquivo.StartsWith(storage + Path.DirectorySeparatorChar) && File.Exists(arquivo))
                    return Results.File(arquivo, tipo);
                if (new[] { ".png", ".jpg", ".jpeg", ".gif" }.Contains(extensao))
                    return Results.Bytes(ImagemEmBranco, "image/png");
                return Results.NotFound();
            });

            return app;
        }

        /// <summary>
        /// Os itens da galeria, de uma categoria ou de todas, com os endereços de Storage/ completos.
        /// </summary>
        static JsonArray Itens(JsonNode dados, HttpRequest request, int? categoria)
        {
            var itens = new JsonArray();
            foreach (var item in dados["Itens"].AsArray().Where(i => categoria == null || (int)i["CategoriaId"] == categoria))
            {
                var copia = item.DeepClone().AsObject();
                foreach (var campo in new[] { "UrlFichaTecnica", "UrlManualMontagem" })
                {
                    var endereco = (string)copia[campo];
                    if (!string.IsNullOrEmpty(endereco))
                        copia[campo] = $"{request.Scheme}://{request.Host}/{endereco}";
                }
                itens.Add(copia);
            }
            return itens;
        }

        static IResult Ok(object data) => Results.Json(new { Success = true, Data = data, Errors = new string[0] });

        static IResult Erro(int status, string mensagem) =>
            Results.Json(new { Success = false, Errors = new[] { mensagem } }, statusCode: status);
    }
}
