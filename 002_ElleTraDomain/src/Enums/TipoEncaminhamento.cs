namespace ElleTra.Domain.Enums;

public enum TipoEncaminhamento
{
    // Valor default, para quando não adotamos nenhum padrão de envio
    Nenhum = 0,

    /// <summary>
    /// Explicit codes are stored, so members must keep their numbers.
    /// </summary>
    Correios = 1,
    WhatsApp = 2,
    Email = 3,
    Telegram = 4,
    Sms = 5
}
