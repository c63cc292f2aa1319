using System;

namespace ElleTra.Application.Models.DTOs.Sicoob
{
    /// <summary>
    /// One split of a received payment, forwarded by TED to another account; the enums accepted per
    /// field are listed beside each property.
    /// </summary>
    public class RateioCreditoSicoobDto
    {
        //Número do banco para realizar o repasse via TED
        public int NumeroBanco { get; set; }

        //Número da agência que deseja realizar o repasse via TED
        public int NumeroAgencia { get; set; }

        //Número da conta corrente que deseja realizar o repasse via TED
        public int NumeroContaCorrente { get; set; }

        //Identifica se a conta corrente descrita acima, será utilizada como principal para o recebimento 
        //das TED realizadas pelo pagador, caso marcada como principal conforme enum a seguir, a conta 
        //corrente só poderá ser informada 1 (uma) vez, caso detectado mais de uma conta marcada como 
        //principal, será enviada a mensagem de erro
        //Enum TipoContaPrincipal:
        //1/true - Conta Principal
        //0/false - Conta Secundária
        public bool ContaPrincipal { get; set; }

        //Identifica o código do tipo de valor descrito no campo ValorRateio
        //Enum TipoDeValorRateio:
        //2 - Porcentagem de taxa administrativa
        //4 - Porcentagem do valor original
        //5 - Valor de taxa administrativa
        //7 - Valor do título
        public int CodigoTipoValorRateio { get; set; }

        //Valor a ser repassado
        public decimal ValorRateio { get; set; }

        //Identifica o tipo de cálculo realizado no processo de rateio
        //Enum TipoDeCalculoRateio:
        //1 - Faixa
        //2 - Valor fixo
        //3 - Percentual menor
        public int CodigoTipoCalculoRateio { get; set; }

        //Número do CPF ou CNPJ do favorecido do rateio
        public string NumeroCpfCnpjTitular { get; set; }

        //Nome do favorecido do rateio
        public string NomeTitular { get; set; }

        //Finalidade da TED para envio ao banco destino
        //Enum FinalidadeTEDLOTE:
        //2 - Débito conta de pagamento
        //4 - Pagamento de fornecedores
        //5 - Pagamento de salários
        //10 - Crédito em conta salário 
        public int CodigoFinalidadeTed { get; set; }

        //Código do tipo de conta destino para crédito via TED
        //CC - Corrente
        //CP - Poupança 
        public string CodigoTipoContaDestinoTed { get; set; }

        //Quantidade de dias considerados como "float" para o crédito na conta informada
        //Esta informação será utilizada para calcular a data do campo DataFloatCredito, caso
        //seja informada no request a informação de "QuantidadeDiasFloat", não é necessário
        //informar o campo "DataFloatCredito"
        public int QuantidadeDiasFloat { get; set; }

        //Data para data de crédito em conta informada (float)
        //Caso seja informada a data (com Time Zone GMT -3), essa será a data enviada na
        //TED, caso não seja informada, será calculada a partir da data de hoje a quantidade
        //de dias passados no campo "QuantidadeDiasFloat"
        //O formato é yyyy-MM-ddT00:00:00
        public DateTime DataFloatCredito { get; set; }
    }
}
