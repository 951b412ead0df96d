// Stand-in for the member-portal server (one handler per API method), written from the app's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AssociadoServer
{
    public partial class Servidor
    {
        void RegistrarRotas()
        {
            rotas["APIAutenticacao/autenticarUsuario"] = autenticarUsuario;
            rotas["APIAutenticacao/exigeAtualizacaoContato"] = exigeAtualizacaoContato;
            rotas["APIAutenticacao/alterarUsuarioList"] = alterarUsuarioList;
            rotas["APIAutenticacao/atualizarContato"] = atualizarContato;
            rotas["APIAutenticacao/validarUsuario"] = validarUsuario;
            rotas["APIAutenticacao/trocarSenha"] = trocarSenha;
            rotas["APIAutenticacao/validarSessao"] = p => Membro(p) != null;
            rotas["APIAvaliacao/exigeEnvioAvaliacaoApp"] = exigeEnvioAvaliacaoApp;
            rotas["APIAvaliacao/enviarAvaliacaoApp"] = enviarAvaliacaoApp;
            rotas["APIAvaliacao/avaliarProcedimento"] = avaliarProcedimento;
            rotas["APICarteira/IsResponsavel"] = IsResponsavel;
            rotas["APICarteira/CarteiraFrenteVersoSeparado"] = CarteiraFrenteVersoSeparado;
            rotas["APICarteira/Dependentes"] = Dependentes;
            rotas["APITokenAtendimento/Gerar"] = Gerar;
            rotas["APIDependente/Dados"] = Dados;
            rotas["APIDependente/Foto"] = Foto;
            rotas["APIDependente/Banners"] = Banners;
            rotas["APIDependente/Economia"] = Economia;
            rotas["APIDependente/Cep"] = Cep;
            rotas["APIContato/Contatos"] = Contatos;
            rotas["APIContato/CanaisAtendimento"] = CanaisAtendimento;
            rotas["APIConvenio/Contato"] = Contato;
            rotas["APIConvenio/RecuperarImagem"] = RecuperarImagem;
            rotas["APIConfiguracaoApp/Recuperar"] = ConfiguracaoRecuperar;
            rotas["APIFaturas/recuperar"] = FaturasRecuperar;
            rotas["APIFaturas/recuperarLinhaDigitavel"] = recuperarLinhaDigitavel;
            rotas["APIFaturas/enviarEmailLinhaDigitavel"] = enviarEmailLinhaDigitavel;
            rotas["APIFaturas/enviarSmsCodigoDeBarras"] = enviarSmsCodigoDeBarras;
            rotas["APIFichaClinica/fichaClinicaV2"] = fichaClinicaV2;
            rotas["APIPagamentoCartao/PagamentoCartao"] = PagamentoCartao;
            rotas["APIPagamentoCartao/Cartoes"] = Cartoes;
            rotas["APIPagamentoCartao/AdicionarCartao"] = AdicionarCartao;
            rotas["APIPagamentoCartao/RemoverCartao"] = RemoverCartao;
            rotas["APIRedeAtendimento/RedeAtendimento"] = RedeAtendimento;
            rotas["APIRedeAtendimento/Ufs"] = Ufs;
            rotas["APIRedeAtendimento/Cidades"] = Cidades;
            rotas["APIRedeAtendimento/Bairros"] = Bairros;
            rotas["APIRedeAtendimento/Especialidades"] = Especialidades;
            rotas["ApiCarencia/Carencia"] = Carencia;
            rotas["APIImpostoRenda/Anos"] = Anos;
            rotas["APIImpostoRenda/Demonstrativo"] = Demonstrativo;
            rotas["APINotificacao/Recuperar"] = NotificacaoRecuperar;
            rotas["APIUtilitarios/Recuperar"] = UtilitariosRecuperar;
            rotas["APIChamados/incluir"] = incluir;
            rotas["APIChamados/incluirMensagem"] = incluirMensagem;
            rotas["APIChamados/recuperar"] = ChamadosRecuperar;
            rotas["APIChamados/anexarArquivo"] = anexarArquivo;
            rotas["APIChamados/Mensagens"] = Mensagens;
            rotas["APIChamados/Assuntos"] = Assuntos;
            rotas["APIChamados/AssuntosDetalhados"] = AssuntosDetalhados;
            rotas["APIChamados/Situacoes"] = Situacoes;
            rotas["APITokenAutenticacao2Fatores/enviarTokenAutenticacao2Fatores"] = enviarTokenAutenticacao2Fatores;
            rotas["APITokenAutenticacao2Fatores/buscaTokenAutenticacao2Fatores"] = buscaTokenAutenticacao2Fatores;
            rotas["APITokenAutenticacao2Fatores/validarTokenAutenticacao2Fatores"] = validarTokenAutenticacao2Fatores;
        }

        // ---- helpers ----

        static string Digitos(string texto)
        {
            return new string((texto ?? "").Where(char.IsDigit).ToArray());
        }

        // Upper case, no accents, single spaces: for comparing names.
        static string Normalizar(string texto)
        {
            const string com = "ÁÀÂÃÄÉÈÊËÍÌÎÏÓÒÔÕÖÚÙÛÜÇÑ";
            const string sem = "AAAAAEEEEIIIIOOOOOUUUUCN";
            var sb = new StringBuilder();
            foreach (char c in (texto ?? "").Trim().ToUpperInvariant())
            {
                int i = com.IndexOf(c);
                char letra = i >= 0 ? sem[i] : c;
                if (letra == ' ' && sb.Length > 0 && sb[sb.Length - 1] == ' ')
                {
                    continue;
                }
                sb.Append(letra);
            }
            return sb.ToString();
        }

        static string Senha(string recebida)
        {
            return Uri.UnescapeDataString(recebida ?? "");
        }

        Beneficiario Buscar(int id)
        {
            return dados.beneficiarios.Find(b => b.id == id);
        }

        Beneficiario PorCpf(string cpf)
        {
            string digitos = Digitos(cpf);
            return digitos.Length == 0 ? null : dados.beneficiarios.Find(b => Digitos(b.cpf) == digitos);
        }

        static string Email(Beneficiario b)
        {
            return b.contatos.Where(c => c.tteSequencial == 50).OrderByDescending(c => c.dtAtualizacao).FirstOrDefault()?.valor;
        }

        static string Celular(Beneficiario b)
        {
            return b.contatos.Where(c => c.tteSequencial >= 3 && c.tteSequencial <= 10)
                .OrderBy(c => c.tteSequencial == 3 ? 0 : 1).ThenByDescending(c => c.dtAtualizacao).FirstOrDefault()?.valor;
        }

        static string MascararEmail(string email)
        {
            int arroba = email.IndexOf('@');
            return arroba <= 0 ? email : email.Substring(0, 1) + "***" + email.Substring(arroba);
        }

        string NomePlano(int id)
        {
            return dados.planos.Find(p => p.id == id)?.nome ?? "";
        }

        /// <summary>The holder whose contract bills this member.</summary>
        Beneficiario Titular(Beneficiario b)
        {
            return Buscar(b.cdAssociadoTitular) ?? b;
        }

        /// <summary>The member and whoever they answer for.</summary>
        List<Beneficiario> Familia(Beneficiario m)
        {
            var lista = new List<Beneficiario> { m };
            if (m.cdGrauParentesco == 1)
            {
                lista.AddRange(dados.beneficiarios.Where(b => b.cdAssociadoTitular == m.id && b.id != m.id));
            }
            foreach (int id in m.responsavelPor)
            {
                Beneficiario b = Buscar(id);
                if (b != null && !lista.Contains(b))
                {
                    lista.Add(b);
                }
            }
            return lista;
        }

        /// <summary>The member asked for (0 = the signed-in one), or 403 when not theirs.</summary>
        Beneficiario Acesso(Beneficiario m, int id)
        {
            if (id == 0 || id == m.id)
            {
                return m;
            }
            Beneficiario b = Familia(m).Find(x => x.id == id);
            if (b == null)
            {
                throw new ErroHttp(403, "Acesso não permitido a este beneficiário.");
            }
            return b;
        }

        object Dependente(Beneficiario b)
        {
            return new
            {
                b.id,
                b.cpf,
                b.nome,
                b.idPlano,
                plano = NomePlano(b.idPlano),
                cdGrauParentesco = (int?)b.cdGrauParentesco,
                b.cdAssociadoTitular,
                b.parentesco,
                b.dataNascimento,
                email = Email(b),
                celular = Celular(b),
                b.endereco?.cep,
                b.endereco?.logradouro,
                b.endereco?.bairro,
                b.endereco?.cidade,
                b.endereco?.uf
            };
        }

        // ---- APIConfiguracaoApp ----

        object ConfiguracaoRecuperar(Pedido p)
        {
            return dados.configuracao;
        }

        // ---- APIAutenticacao ----

        object autenticarUsuario(Pedido p)
        {
            Beneficiario b = PorCpf(p.Str("cpf"));
            if (b == null || b.senhaHash != Senha(p.Str("senha")))
            {
                throw new ErroHttp(401, "CPF ou senha inválidos.");
            }
            PlanoEntrada atual = b.planos.Find(x => x.planoId == b.idPlano) ?? b.planos.FirstOrDefault();
            return new
            {
                codigoGrauParentesco = (int?)b.cdGrauParentesco,
                primeiroAcessoApp = (bool?)b.primeiroAcessoApp,
                codigoDependente = (int?)b.id,
                listaPlanos = b.planos.Select(x => new { x.associadoId, planoNome = NomePlano(x.planoId) }).ToList(),
                b.nome,
                codigoUsuario = atual?.associadoId ?? 0,
                b.cpf,
                b.idPlano,
                tokenSessao = NovaSessao(b.id),
                email = Email(b),
                telefone = Celular(b)
            };
        }

        object exigeAtualizacaoContato(Pedido p)
        {
            Beneficiario b = Buscar(p.Int("codigoDependente"));
            if (b == null)
            {
                throw new ErroHttp(404, "Beneficiário não encontrado.");
            }
            int dias = dados.configuracao?.Value<int?>("DiasIntervaloAtualizacaoContatos") ?? 180;
            DateTime? ultima = b.contatos.Select(c => Datas.Ler(c.dtAtualizacao)).Where(d => d.HasValue).Max();
            return ultima == null || ultima.Value < DateTime.Today.AddDays(-dias);
        }

        object alterarUsuarioList(Pedido p)
        {
            if (string.IsNullOrEmpty(p.Token))
            {
                p.Token = p.Str("tokenSessao");
            }
            Beneficiario m = Membro(p);
            int associadoId = p.Int("associadoId");
            PlanoEntrada entrada = m.planos.Find(x => x.associadoId == associadoId);
            if (entrada == null)
            {
                throw new ErroHttp(400, "Plano não encontrado para este beneficiário.");
            }
            m.idPlano = entrada.planoId;
            var lista = new List<Beneficiario> { m };
            if (m.cdGrauParentesco == 1)
            {
                lista.AddRange(dados.beneficiarios.Where(b => b.cdAssociadoTitular == m.id && b.id != m.id));
            }
            return lista.Select(b => new { b.id, b.cpf, b.nome, idPlano = entrada.planoId, plano = NomePlano(entrada.planoId) }).ToList();
        }

        object atualizarContato(Pedido p)
        {
            int idDependente = p.Int("idDependente");
            Beneficiario b = Buscar(idDependente > 0 ? idDependente : p.Int("idAssociado"));
            if (b == null)
            {
                throw new ErroHttp(404, "Beneficiário não encontrado.");
            }
            string email = (p.Str("email") ?? "").Trim();
            string celular = (p.Str("celular") ?? "").Trim();
            if (email.Length == 0 && celular.Length == 0)
            {
                throw new ErroHttp(400, "Informe o celular ou o e-mail.");
            }
            if (celular.Length > 0)
            {
                b.contatos.RemoveAll(c => c.tteSequencial == 3);
                b.contatos.Add(new ContatoDado { tteSequencial = 3, valor = celular });
            }
            if (email.Length > 0)
            {
                b.contatos.RemoveAll(c => c.tteSequencial == 50);
                b.contatos.Add(new ContatoDado { tteSequencial = 50, valor = email });
            }
            string hoje = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            b.contatos.ForEach(c => c.dtAtualizacao = hoje);
            b.primeiroAcessoApp = false;
            return null;
        }

        object validarUsuario(Pedido p)
        {
            DateTime? nascimento = Datas.Ler(p.Str("dataNascimento"));
            Beneficiario b = PorCpf(p.Str("cpf"));
            if (b == null || nascimento == null
                || Datas.Ler(b.dataNascimento)?.Date != nascimento.Value.Date
                || Normalizar(b.nome) != Normalizar(p.Str("nome"))
                || Normalizar(b.nomeMae) != Normalizar(p.Str("nomeMae")))
            {
                return null;
            }
            nomesInformados[b.id] = p.Str("nome").TrimStart();
            return new { b.id, b.cpf, b.nome, cdGrauParentesco = (int?)b.cdGrauParentesco, b.cdAssociadoTitular, b.idPlano };
        }

        object trocarSenha(Pedido p)
        {
            Beneficiario b = PorCpf(p.Str("cpf"));
            if (b == null)
            {
                throw new ErroHttp(404, "Beneficiário não encontrado.");
            }
            if (b.senhaHash != Senha(p.Str("senhaAtual")))
            {
                throw new ErroHttp(400, "Senha atual incorreta.");
            }
            string nova = Senha(p.Str("novaSenha"));
            if (string.IsNullOrWhiteSpace(nova))
            {
                throw new ErroHttp(400, "A nova senha não pode ser vazia.");
            }
            b.senhaHash = nova;
            return null;
        }

        // ---- APIAvaliacao ----

        object exigeEnvioAvaliacaoApp(Pedido p)
        {
            Beneficiario m = Membro(p);
            int meses = p.Int("meses");
            AvaliacaoAppDado ultima = dados.avaliacoesApp.Where(a => a.beneficiarioId == m.id).OrderByDescending(a => a.data).FirstOrDefault();
            bool liberar = ultima == null || (meses > 0 && ultima.data < DateTime.Now.AddMonths(-meses));
            return new { liberarEnvio = liberar, dataUltimoEnvio = ultima == null ? null : Datas.Iso(ultima.data) };
        }

        object enviarAvaliacaoApp(Pedido p)
        {
            Beneficiario m = Membro(p);
            int nota = p.Int("nota");
            if (nota < 1 || nota > 5)
            {
                throw new ErroHttp(400, "A nota deve ser de 1 a 5.");
            }
            dados.avaliacoesApp.Add(new AvaliacaoAppDado { beneficiarioId = m.id, data = DateTime.Now, nota = nota, comentario = p.Str("comentario") });
            return null;
        }

        object avaliarProcedimento(Pedido p)
        {
            Beneficiario m = Membro(p);
            int id = p.Int("idProcedimento");
            int nota = p.Int("nota");
            if (nota < 1 || nota > 5)
            {
                throw new ErroHttp(400, "A nota deve ser de 1 a 5.");
            }
            if (!m.procedimentos.Any(x => x.realizado && int.TryParse(x.codigoConsulta, out int codigo) && codigo == id))
            {
                throw new ErroHttp(400, "Procedimento não encontrado entre os realizados.");
            }
            dados.avaliacoesProcedimento.RemoveAll(a => a.beneficiarioId == m.id && a.idProcedimento == id);
            dados.avaliacoesProcedimento.Add(new AvaliacaoProcedimentoDado { beneficiarioId = m.id, idProcedimento = id, nota = nota, comentario = p.Str("comentario") });
            return null;
        }

        // ---- APICarteira / APITokenAtendimento / APIDependente ----

        object IsResponsavel(Pedido p)
        {
            return Membro(p).responsavelPor.Count > 0;
        }

        object Dependentes(Pedido p)
        {
            return Familia(Membro(p)).Select(Dependente).ToList();
        }

        object CarteiraFrenteVersoSeparado(Pedido p)
        {
            Acesso(Membro(p), p.Int("idDependente"));
            return new { Frente = dados.imagemCarteira, Verso = dados.imagemCarteira };
        }

        object Gerar(Pedido p)
        {
            Beneficiario b = Acesso(Membro(p), p.Int("idDependente"));
            var token = new TokenAtendimentoDado { idDependente = b.id, token = Codigo6(), validade = DateTime.Now.AddHours(24) };
            dados.tokensAtendimento.Add(token);
            return new { token.token, validade = Datas.DiaHora(token.validade) };
        }

        object Dados(Pedido p)
        {
            return Dependente(Acesso(Membro(p), p.Int("idDependente")));
        }

        object Foto(Pedido p)
        {
            return Acesso(Membro(p), p.Int("idDependente")).foto ?? "";
        }

        object Banners(Pedido p)
        {
            return dados.banners.Select(b => new { Imagem = b.imagem, b.url }).ToList();
        }

        object Economia(Pedido p)
        {
            Beneficiario b = Acesso(Membro(p), p.Int("idDependente"));
            List<ProcedimentoDado> feitos = b.procedimentos.Where(x => x.realizado).ToList();
            return new { valorEconomizado = Math.Round(feitos.Sum(x => x.valorCoberto), 2), quantidadeProcedimentos = feitos.Count };
        }

        object Cep(Pedido p)
        {
            string cep = Digitos(p.Str("cep"));
            EnderecoDado e = dados.ceps.Find(x => Digitos(x.cep) == cep);
            return e == null ? null : new { e.cep, e.logradouro, e.bairro, e.cidade, e.uf };
        }

        // ---- APIContato ----

        object Contatos(Pedido p)
        {
            Beneficiario b = Buscar(p.Int("id"));
            if (b == null)
            {
                throw new ErroHttp(404, "Beneficiário não encontrado.");
            }
            // Kind 1 asks for the contract's own contacts (kept on its holder), kind 5 for the member's.
            // Phones go out as the portal keeps them, "(11)98765-4321", with no spaces.
            return (p.Int("tipo") == 1 ? b.contatosContrato : b.contatos).Select((c, i) => new
            {
                tusDtAtualizacao = Datas.Ler(c.dtAtualizacao) is DateTime d ? Datas.Iso(d) : null,
                tteSequencial = (int?)c.tteSequencial,
                NmContato = c.tteSequencial == 50 ? "E-mail" : "Celular",
                Telefone = c.tteSequencial == 50 ? c.valor : c.valor.Replace(" ", ""),
                Ativo = true,
                Codigo = b.id,
                CodigoSequencial = i + 1,
                OrigemInformacao = "APP"
            }).ToList();
        }

        object CanaisAtendimento(Pedido p)
        {
            return dados.canaisAtendimento;
        }

        // ---- APIConvenio ----

        object Contato(Pedido p)
        {
            return dados.convenios.Select(c => new
            {
                Id = c.id,
                DataCadastro = Datas.Ler(c.dataCadastro) is DateTime d ? Datas.Iso(d) : null,
                DataExclusao = (string)null,
                DescricaoConvenio = c.descricao,
                Titulo = c.titulo
            }).ToList();
        }

        object RecuperarImagem(Pedido p)
        {
            int id = p.Int("id");
            ConvenioDado c = dados.convenios.Find(x => x.id == id);
            if (c == null)
            {
                throw new ErroHttp(404, "Convênio não encontrado.");
            }
            return c.imagem;
        }

        // ---- APIFaturas ----

        /// <summary>What is owed now: interest when overdue, else the discount.</summary>
        static (double total, string rotulo) Valor(FaturaDado f)
        {
            if (f.paga)
            {
                string marca = f.valorPago > f.valor ? "Mensalidade com multa e juros (+)" : f.valorPago < f.valor ? "Mensalidade com desconto (-)" : "Mensalidade (=)";
                return (f.valorPago, marca);
            }
            DateTime vencimento = Datas.Ler(f.vencimento) ?? DateTime.Today;
            int atraso = (DateTime.Today - vencimento.Date).Days;
            if (atraso > 0)
            {
                // 2% fine plus 1% a month, pro rata.
                return (Math.Round(f.valor * (1.02 + 0.01 / 30 * atraso), 2), "Mensalidade com multa e juros (+)");
            }
            if (f.desconto > 0)
            {
                return (Math.Round(f.valor - f.desconto, 2), "Mensalidade com desconto (-)");
            }
            return (f.valor, "Mensalidade (=)");
        }

        FaturaDado Fatura(Beneficiario m, int id)
        {
            FaturaDado f = Titular(m).faturas.Find(x => x.id == id);
            if (f == null)
            {
                throw new ErroHttp(404, "Fatura não encontrada.");
            }
            return f;
        }

        object FaturasRecuperar(Pedido p)
        {
            Beneficiario m = Membro(p);
            return Titular(m).faturas.OrderByDescending(f => Datas.Ler(f.vencimento)).Select(f =>
            {
                (double total, string rotulo) = Valor(f);
                DateTime vencimento = Datas.Ler(f.vencimento) ?? DateTime.Today;
                return new
                {
                    f.id,
                    vencimento = Datas.Dia(vencimento),
                    vencimentoExtenso = Datas.Extenso(vencimento),
                    valorFinal = Datas.Reais(total),
                    valorTitulo = total,
                    valores = rotulo + ": " + Datas.Reais(total),
                    IsBoleto = f.tipoPagamento == "BOLETO",
                    f.tipoPagamento,
                    tipoRecebimento = f.paga ? "PAGO" : "ABERTO",
                    ValorFormatado = Datas.Reais(total),
                    f.paga
                };
            }).ToList();
        }

        // Mod-10 check digit of a boleto field.
        static int Modulo10(string digitos)
        {
            int soma = 0;
            int peso = 2;
            for (int i = digitos.Length - 1; i >= 0; i--)
            {
                int parcial = (digitos[i] - '0') * peso;
                soma += parcial / 10 + parcial % 10;
                peso = peso == 2 ? 1 : 2;
            }
            return (10 - soma % 10) % 10;
        }

        /// <summary>47 digits built from the invoice's id, due date and value.</summary>
        static string LinhaDigitavel(FaturaDado f, double total)
        {
            DateTime vencimento = Datas.Ler(f.vencimento) ?? DateTime.Today;
            string campo1 = "03399" + f.id.ToString("D4");
            string campo2 = vencimento.ToString("ddMMyyyy", CultureInfo.InvariantCulture) + "00";
            string campo3 = "0000" + f.id.ToString("D6");
            string fator = ((vencimento.Date - new DateTime(1997, 10, 7)).Days % 9000 + 1000).ToString("D4");
            string valor = ((long)Math.Round(total * 100)).ToString("D10");
            string semGeral = campo1 + campo2 + campo3 + fator + valor;
            int geral = Modulo10(semGeral);
            return campo1 + Modulo10(campo1) + campo2 + Modulo10(campo2) + campo3 + Modulo10(campo3) + geral + fator + valor;
        }

        object recuperarLinhaDigitavel(Pedido p)
        {
            FaturaDado f = Fatura(Membro(p), p.Int("faturaId"));
            if (f.paga)
            {
                throw new ErroHttp(400, "Esta fatura já está paga.");
            }
            return LinhaDigitavel(f, Valor(f).total);
        }

        object enviarEmailLinhaDigitavel(Pedido p)
        {
            Beneficiario m = Membro(p);
            string linha = p.Str("linhaDigitavel");
            if (string.IsNullOrWhiteSpace(linha))
            {
                throw new ErroHttp(400, "Linha digitável não informada.");
            }
            string email = Email(m);
            if (string.IsNullOrEmpty(email))
            {
                throw new ErroHttp(400, "Nenhum e-mail cadastrado.");
            }
            Enviar("E-mail para " + email + ": Linha digitável da fatura com vencimento em " + p.Str("vencimento") + ": " + linha);
            return "Linha digitável enviada para " + MascararEmail(email) + ".";
        }

        object enviarSmsCodigoDeBarras(Pedido p)
        {
            Membro(p);
            string telefone = p.Str("telefone");
            string linha = p.Str("linhaDigitavel");
            if (string.IsNullOrWhiteSpace(telefone))
            {
                throw new ErroHttp(400, "Telefone não informado.");
            }
            if (string.IsNullOrWhiteSpace(linha))
            {
                throw new ErroHttp(400, "Linha digitável não informada.");
            }
            Enviar("SMS para " + telefone + ": Código de barras da fatura com vencimento em " + p.Str("vencimento") + ": " + linha);
            return null;
        }

        // ---- APIPagamentoCartao ----

        object PagamentoCartao(Pedido p)
        {
            Beneficiario m = Membro(p);
            JObject pagamento = p.Obj<JObject>("pagamento");
            if (pagamento == null)
            {
                throw new ErroHttp(400, "Pagamento não informado.");
            }
            FaturaDado f = Fatura(m, pagamento.Value<int?>("Id") ?? 0);
            if (f.paga)
            {
                throw new ErroHttp(400, "Esta fatura já está paga.");
            }
            int idCartao = (pagamento["cartao"] as JObject)?.Value<int?>("Id") ?? 0;
            if (m.cartoes.Find(c => c.Id == idCartao) == null)
            {
                throw new ErroHttp(400, "Cartão não encontrado.");
            }
            if (!GatewayAprova)
            {
                return false;
            }
            f.paga = true;
            // The gateway charges the amount the app sends.
            f.valorPago = pagamento.Value<double>("valor");
            f.dataPagamento = Datas.Dia(DateTime.Today);
            return true;
        }

        object Cartoes(Pedido p)
        {
            return Membro(p).cartoes.Select(c => new { Id = c.Id, valor = 0.0, tipoTransacao = 0, quantidadeParcelas = 0, cartao = c }).ToList();
        }

        object AdicionarCartao(Pedido p)
        {
            Beneficiario m = Membro(p);
            JObject cartao = p.Obj<JObject>("cartao");
            if (cartao == null)
            {
                throw new ErroHttp(400, "Cartão não informado.");
            }
            string nome = (cartao.Value<string>("Nome") ?? "").Trim();
            string numero = Digitos(cartao.Value<string>("Numero"));
            string validade = (cartao.Value<string>("Validade") ?? "").Trim();
            string codigo = (cartao.Value<string>("CodigoSeguranca") ?? "").Trim();
            if (nome.Length == 0)
            {
                throw new ErroHttp(400, "Informe o nome impresso no cartão.");
            }
            if (numero.Length < 13 || numero.Length > 19)
            {
                throw new ErroHttp(400, "Número do cartão inválido.");
            }
            if (!DateTime.TryParseExact(validade, "MM/yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime mes))
            {
                throw new ErroHttp(400, "Validade do cartão inválida (use MM/AA).");
            }
            if (mes.AddMonths(1) <= DateTime.Today)
            {
                throw new ErroHttp(400, "Cartão vencido.");
            }
            if (codigo.Length < 3 || codigo.Length > 4 || Digitos(codigo) != codigo)
            {
                throw new ErroHttp(400, "Código de segurança inválido.");
            }
            string bandeira = numero[0] == '4' ? "VISA" : numero[0] == '5' ? "MASTERCARD" : "ELO";
            int id = dados.beneficiarios.SelectMany(b => b.cartoes).Select(c => c.Id).DefaultIfEmpty(0).Max() + 1;
            m.cartoes.Add(new CartaoDado
            {
                Id = id,
                Nome = nome.ToUpperInvariant(),
                Bandeira = bandeira,
                NumeroOfuscado = "**** **** **** " + numero.Substring(numero.Length - 4),
                ImagemLogo = bandeira.ToLowerInvariant()
            });
            return null;
        }

        object RemoverCartao(Pedido p)
        {
            int id = p.Int("id");
            if (Membro(p).cartoes.RemoveAll(c => c.Id == id) == 0)
            {
                throw new ErroHttp(404, "Cartão não encontrado.");
            }
            return null;
        }

        // ---- APIRedeAtendimento ----

        static double? Coordenada(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
            {
                return null;
            }
            if (!double.TryParse(texto.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double valor))
            {
                throw new ErroHttp(400, "Localização inválida.");
            }
            return valor;
        }

        static double Distancia(double lat1, double lon1, double lat2, double lon2)
        {
            double rad = Math.PI / 180;
            double dLat = (lat2 - lat1) * rad;
            double dLon = (lon2 - lon1) * rad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        object RedeAtendimento(Pedido p)
        {
            Membro(p);
            JObject filtros = p.Obj<JObject>("filtros") ?? new JObject();
            int plano = filtros.Value<int?>("Plano") ?? 0;
            int uf = filtros.Value<int?>("Uf") ?? 0;
            int municipio = filtros.Value<int?>("Municipio") ?? 0;
            int bairro = filtros.Value<int?>("Bairro") ?? 0;
            int especialidade = filtros.Value<int?>("Especialidade") ?? 0;
            string dentista = Normalizar(filtros.Value<string>("Dentista"));
            string fantasia = Normalizar(filtros.Value<string>("Fantasia"));
            double? lat = Coordenada(filtros.Value<string>("Latitude"));
            double? lon = Coordenada(filtros.Value<string>("Longitude"));

            IEnumerable<Prestador> lista = dados.prestadores.Where(x => plano == 0 || x.planos.Contains(plano));
            var resultado = new List<(Prestador prestador, double distancia)>();
            if (lat.HasValue && lon.HasValue)
            {
                resultado = lista.Select(x => (x, Distancia(lat.Value, lon.Value, x.latitude, x.longitude)))
                    .Where(x => x.Item2 <= 50).OrderBy(x => x.Item2).ToList();
            }
            else
            {
                resultado = lista.Where(x => (uf == 0 || x.ufId == uf) && (municipio == 0 || x.cidadeId == municipio)
                        && (bairro == 0 || x.bairroId == bairro) && (especialidade == 0 || x.especialidades.Contains(especialidade))
                        && (dentista.Length == 0 || Normalizar(x.nomeFantasia).Contains(dentista))
                        && (fantasia.Length == 0 || Normalizar(x.nomeFantasia).Contains(fantasia)))
                    .OrderBy(x => x.nomeFantasia).Select(x => (x, 0.0)).ToList();
            }
            return resultado.Select(r =>
            {
                Prestador x = r.prestador;
                string nomeBairro = dados.bairros.Find(b => b.id == x.bairroId)?.nome ?? "";
                string nomeCidade = dados.cidades.Find(c => c.id == x.cidadeId)?.nome ?? "";
                string sigla = dados.ufs.Find(u => u.id == x.ufId)?.sigla ?? "";
                return new
                {
                    x.id,
                    x.latitude,
                    x.longitude,
                    x.nomeFantasia,
                    EnderecoCompleto = x.endereco + " - " + nomeBairro + ", " + nomeCidade + "/" + sigla,
                    x.endereco,
                    bairro = nomeBairro,
                    municipio = nomeCidade,
                    uf = sigla,
                    x.telefone,
                    especialidades = string.Join(", ", x.especialidades.Select(e => dados.especialidades.Find(s => s.id == e)?.nome).Where(n => n != null)),
                    distancia = Math.Round(r.distancia, 2)
                };
            }).ToList();
        }

        object Ufs(Pedido p)
        {
            return dados.ufs.Select(u => new { Id = u.id, u.sigla, u.nome }).ToList();
        }

        object Cidades(Pedido p)
        {
            int uf = p.Int("ufId");
            return dados.cidades.Where(c => c.ufId == uf).Select(c => new { Id = c.id, Nome = c.nome }).ToList();
        }

        object Bairros(Pedido p)
        {
            int cidade = p.Int("cidadeId");
            return dados.bairros.Where(b => b.cidadeId == cidade).Select(b => new { Id = b.id, Nome = b.nome }).ToList();
        }

        object Especialidades(Pedido p)
        {
            return dados.especialidades.Select(e => new { Id = e.id, Nome = e.nome }).ToList();
        }

        // ---- APIFichaClinica / ApiCarencia ----

        object fichaClinicaV2(Pedido p)
        {
            Beneficiario b = Acesso(Membro(p), p.Int("idDependente"));
            DateTime? desde = Datas.Ler(p.Str("data"));
            List<ProcedimentoDado> lista = b.procedimentos.Where(x => desde == null || Datas.Ler(x.data) >= desde)
                .OrderByDescending(x => Datas.Ler(x.data)).ToList();
            Func<ProcedimentoDado, object> utilizacao = x => new
            {
                x.codigoConsulta,
                Servico = new { Nome = x.servico },
                GTONumeronew = x.gto,
                ComplementoGTO = x.dentista,
                servicoData = x.data
            };
            return new
            {
                Pendentes = lista.Where(x => !x.realizado).Select(utilizacao).ToList(),
                Realizados = lista.Where(x => x.realizado).Select(utilizacao).ToList()
            };
        }

        object Carencia(Pedido p)
        {
            Beneficiario b = Acesso(Membro(p), p.Int("idDependente"));
            PlanoDado plano = dados.planos.Find(x => x.id == b.idPlano);
            DateTime adesao = Datas.Ler(b.adesao) ?? DateTime.Today;
            if (plano == null)
            {
                return new List<object>();
            }
            return plano.carencias.Select(c =>
            {
                DateTime liberacao = adesao.AddDays(c.dias);
                return new { Nome = liberacao <= DateTime.Today ? c.procedimento + " - liberado" : c.procedimento + " - liberado em " + Datas.Dia(liberacao) };
            }).ToList();
        }

        // ---- APIImpostoRenda ----

        static DateTime? Pagamento(FaturaDado f)
        {
            return f.paga ? Datas.Ler(f.dataPagamento) ?? Datas.Ler(f.vencimento) : null;
        }

        object Anos(Pedido p)
        {
            return Titular(Membro(p)).faturas.Select(Pagamento).Where(d => d.HasValue).Select(d => d.Value.Year)
                .Distinct().OrderByDescending(a => a).Select(a => a.ToString()).ToList();
        }

        object Demonstrativo(Pedido p)
        {
            Beneficiario titular = Titular(Membro(p));
            int ano = p.Int("ano");
            List<FaturaDado> pagas = titular.faturas.Where(f => Pagamento(f)?.Year == ano).OrderBy(f => Pagamento(f)).ToList();
            if (pagas.Count == 0)
            {
                throw new ErroHttp(400, "Não há pagamentos no ano " + ano + ".");
            }
            var linhas = new List<string>
            {
                "Demonstrativo de pagamentos para o Imposto de Renda",
                "Ano-calendário: " + ano,
                "Titular: " + titular.nome,
                "CPF: " + titular.cpf,
                ""
            };
            foreach (FaturaDado f in pagas)
            {
                linhas.Add("Fatura " + f.id + " - vencimento " + f.vencimento + " - paga em " + Datas.Dia(Pagamento(f).Value) + ": " + Datas.Reais(f.valorPago));
            }
            linhas.Add("");
            linhas.Add("Total pago no ano: " + Datas.Reais(pagas.Sum(f => f.valorPago)));
            return Convert.ToBase64String(Pdf.Gerar(linhas));
        }

        // ---- APINotificacao / APIUtilitarios ----

        object NotificacaoRecuperar(Pedido p)
        {
            Beneficiario m = Membro(p);
            return dados.notificacoes.Where(n => n.beneficiarioId == 0 || n.beneficiarioId == m.id)
                .OrderByDescending(n => Datas.Ler(n.data)).Select(n => new { n.titulo, n.mensagem, n.data }).ToList();
        }

        object UtilitariosRecuperar(Pedido p)
        {
            return dados.utilitarios;
        }

        // ---- APIChamados ----

        long ordemChamados;

        ChamadoDado ChamadoDoMembro(Beneficiario m, int id)
        {
            ChamadoDado c = dados.chamados.Find(x => x.id == id && x.beneficiarioId == m.id);
            if (c == null)
            {
                throw new ErroHttp(404, "Chamado não encontrado.");
            }
            return c;
        }

        object ChamadosRecuperar(Pedido p)
        {
            Beneficiario m = Membro(p);
            return dados.chamados.Where(c => c.beneficiarioId == m.id).OrderByDescending(c => Datas.Ler(c.atualizado) ?? Datas.Ler(c.data)).ThenByDescending(c => c.ordem).Select(c =>
            {
                AssuntoDado assunto = dados.assuntos.Find(a => a.id == c.assuntoId);
                return new
                {
                    c.id,
                    c.protocolo,
                    c.data,
                    situacao = dados.situacoes.Find(s => s.id == c.situacaoId)?.nome,
                    c.situacaoId,
                    assunto = assunto?.descricao,
                    c.assuntoId,
                    assuntoDetalhado = assunto?.detalhados.Find(d => d.id == c.assuntoDetalhadoId)?.nome,
                    c.assuntoDetalhadoId
                };
            }).ToList();
        }

        object incluir(Pedido p)
        {
            Beneficiario m = Membro(p);
            int assuntoId = p.Int("assuntoId");
            int detalhadoId = p.Int("assuntoDetalhadoId");
            string mensagem = (p.Str("mensagem") ?? "").Trim();
            AssuntoDado assunto = dados.assuntos.Find(a => a.id == assuntoId);
            if (assunto == null)
            {
                throw new ErroHttp(400, "Selecione o assunto.");
            }
            if (assunto.detalhados.Count > 0 && assunto.detalhados.Find(d => d.id == detalhadoId) == null)
            {
                throw new ErroHttp(400, "Selecione o assunto detalhado.");
            }
            if (mensagem.Length == 0)
            {
                throw new ErroHttp(400, "Informe a mensagem.");
            }
            DateTime agora = DateTime.Now;
            int id = dados.chamados.Select(c => c.id).DefaultIfEmpty(0).Max() + 1;
            var chamado = new ChamadoDado
            {
                id = id,
                beneficiarioId = m.id,
                protocolo = agora.Year + id.ToString("D6"),
                data = Datas.DiaHora(agora),
                atualizado = agora.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                ordem = ++ordemChamados,
                situacaoId = 1,
                assuntoId = assuntoId,
                assuntoDetalhadoId = detalhadoId
            };
            chamado.mensagens.Add(new MensagemDado { data = chamado.data, responsavel = m.nome, mensagem = mensagem });
            dados.chamados.Add(chamado);
            return new { id, mensagem = "Chamado aberto com sucesso. Protocolo: " + chamado.protocolo };
        }

        object incluirMensagem(Pedido p)
        {
            Beneficiario m = Membro(p);
            ChamadoDado c = ChamadoDoMembro(m, p.Int("chamadoId"));
            string mensagem = (p.Str("mensagem") ?? "").Trim();
            if (mensagem.Length == 0)
            {
                throw new ErroHttp(400, "Informe a mensagem.");
            }
            string agora = Datas.DiaHora(DateTime.Now);
            c.mensagens.Add(new MensagemDado { data = agora, responsavel = m.nome, mensagem = mensagem });
            c.atualizado = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            c.ordem = ++ordemChamados;
            return new { c.id, mensagem = "Mensagem registrada no chamado " + c.protocolo + "." };
        }

        object anexarArquivo(Pedido p)
        {
            ChamadoDado c = ChamadoDoMembro(Membro(p), p.Int("chamadoId"));
            string nome = (p.Str("nome") ?? "").Trim();
            if (nome.Length == 0)
            {
                throw new ErroHttp(400, "Informe o nome do arquivo.");
            }
            byte[] conteudo;
            try
            {
                conteudo = Convert.FromBase64String(p.Str("base64") ?? "");
            }
            catch (FormatException)
            {
                throw new ErroHttp(400, "Arquivo inválido.");
            }
            if (conteudo.Length == 0)
            {
                throw new ErroHttp(400, "Arquivo vazio.");
            }
            c.anexos.Add(new AnexoDado { nome = nome, tamanho = conteudo.Length });
            return null;
        }

        object Mensagens(Pedido p)
        {
            ChamadoDado c = ChamadoDoMembro(Membro(p), p.Int("chamadoId"));
            return c.mensagens.Select(x => new { x.data, x.responsavel, x.mensagem }).ToList();
        }

        object Assuntos(Pedido p)
        {
            return dados.assuntos.Select(a => new { a.id, a.descricao }).ToList();
        }

        object AssuntosDetalhados(Pedido p)
        {
            int id = p.Int("assuntoId");
            AssuntoDado a = dados.assuntos.Find(x => x.id == id);
            return (a?.detalhados ?? new List<ItemDado>()).Select(d => new { d.id, descricao = d.nome }).ToList();
        }

        object Situacoes(Pedido p)
        {
            return dados.situacoes.Select(s => new { s.id, descricao = s.nome }).ToList();
        }

        // ---- APITokenAutenticacao2Fatores ----

        object enviarTokenAutenticacao2Fatores(Pedido p)
        {
            Beneficiario b = Buscar(p.Int("idDependente"));
            string email = (p.Str("email") ?? "").Trim();
            string celular = (p.Str("celular") ?? "").Trim();
            if (b == null || (email.Length == 0 && celular.Length == 0))
            {
                return false;
            }
            var token = new Token2FatoresDado
            {
                idToken = dados.tokens2Fatores.Select(t => t.idToken).DefaultIfEmpty(0).Max() + 1,
                idDependente = b.id,
                codigo = Codigo6(),
                expira = DateTime.Now.AddMinutes(5)
            };
            dados.tokens2Fatores.Add(token);
            string texto = "Seu código de verificação é " + token.codigo;
            Enviar(celular.Length > 0 ? "SMS para " + celular + ": " + texto : "E-mail para " + email + ": " + texto);
            return true;
        }

        object buscaTokenAutenticacao2Fatores(Pedido p)
        {
            int id = p.Int("idDependente");
            string digitos = p.Str("digitos");
            Token2FatoresDado t = dados.tokens2Fatores.Where(x => x.idDependente == id && !x.usado && x.codigo == digitos)
                .OrderByDescending(x => x.idToken).FirstOrDefault();
            return t == null ? null : new { t.idToken, expirado = (bool?)(DateTime.Now > t.expira) };
        }

        object validarTokenAutenticacao2Fatores(Pedido p)
        {
            int id = p.Int("idDependente");
            int idToken = p.Int("idToken");
            Beneficiario b = Buscar(id);
            Token2FatoresDado t = dados.tokens2Fatores.Find(x => x.idToken == idToken && x.idDependente == id);
            if (b == null || t == null || t.usado || DateTime.Now > t.expira || Digitos(b.cpf) != Digitos(p.Str("cpf")))
            {
                return false;
            }
            t.usado = true;
            // Temporary password: first letter of the name as the member gave it in the identity check
            // (which the app signs in with), and first three CPF digits.
            string nome = nomesInformados.TryGetValue(b.id, out string informado) ? informado : b.nome;
            b.senhaHash = Hash(nome.Substring(0, 1) + Digitos(b.cpf).Substring(0, 3));
            return true;
        }
    }
}
