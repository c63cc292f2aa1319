/*
 * Holds the operating company's identity, address and site, a client self-signup switch, a text
 * mode and terms text. It also references three optional image files by id.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities
{
    public class Config
    {
        public int Id { get; set; }
        public string Cnpj { get; set; }
        public string RazaoSocial { get; set; }
        public string InscricaoEstadual { get; set; }
        public string EndLogradouro { get; set; }
        public string EndNumero { get; set; }
        public string EndComplemento { get; set; }
        public string EndMunicipio { get; set; }
        public string EndUF { get; set; }
        public string EndCep { get; set; }
        public string SiteUrl { get; set; }

        /// <summary>
        /// Nullable bool, so null, true and false are three distinct states.
        /// </summary>
        public bool? PermitirAutoCadastroCliente { get; set; }

        public int? SeloEtiquetaId { get; set; }
        public virtual Arquivo? SeloEtiqueta { get; set; }

        public int? ImagemFundoId { get; set; }

        public virtual Arquivo? ImagemFundo { get; set; }

        public int? LogoEmpresaId { get; set; }
        public virtual Arquivo? LogoEmpresa { get; set; }

        /// <summary>
        /// ModoTexto is an enum kept alongside the optional TextoAcordoUso text.
        /// </summary>
        public ModoTexto ModoTexto { get; set; }
        public string? TextoAcordoUso { get; set; }
    }
}
