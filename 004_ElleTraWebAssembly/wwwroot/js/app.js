// Functions that the Blazor components call through IJSRuntime.

// Downloads bytes (a Uint8Array from .NET, or base64 text) as a file.
function SaveFile(bytes, fileName) {
    const data = typeof bytes === "string"
        ? Uint8Array.from(atob(bytes), c => c.charCodeAt(0))
        : bytes;
    const url = URL.createObjectURL(new Blob([data]));
    const link = document.createElement("a");
    link.href = url;
    link.download = fileName || "arquivo";
    document.body.appendChild(link);
    link.click();
    link.remove();
    URL.revokeObjectURL(url);
}

function PlayFx(path) {
    new Audio(path).play().catch(() => { });
}

// The document, phone and postal-code fields use RadzenMask, which masks them itself; these stay
// because the pages call them after rendering.
function MaskAll() { }
function MaskCpf() { }
function MaskCnpj() { }

function SetFocus(elementId) {
    const element = document.getElementById(elementId);
    if (element) {
        element.focus();
    }
}

// Keeps only digits, separators and the sign in a money field. The caller passes "#" and the
// field's id, a GUID that may start with a digit, so the element is found by that id.
function maskMoney(selector) {
    const input = document.getElementById(selector.replace(/^#/, ""));
    if (input) {
        input.addEventListener("input", () => {
            input.value = input.value.replace(/[^0-9.,-]/g, "");
        });
    }
}

function escapeHtml(value) {
    return String(value ?? "").replace(/[&<>"']/g, c => ({ "&": "&amp;", "<": "&lt;", ">": "&gt;", '"': "&quot;", "'": "&#39;" }[c]));
}

function formatMoney(value) {
    return Number(value ?? 0).toLocaleString("pt-BR", { style: "currency", currency: "BRL" });
}

// Opens a page with the given body and prints it.
function openPrintable(title, body) {
    const page = window.open("", "_blank");
    if (!page) {
        return;
    }
    page.document.write(`<!DOCTYPE html><html><head><meta charset="utf-8"><title>${escapeHtml(title)}</title>` +
        `<style>body{font-family:Arial,sans-serif;font-size:12px;margin:24px}table{border-collapse:collapse;width:100%}` +
        `td,th{border:1px solid #999;padding:4px;text-align:left}h1{font-size:18px}h2{font-size:14px}.linha{font-family:monospace;font-size:14px}</style>` +
        `</head><body>${body}</body></html>`);
    page.document.close();
    page.focus();
    page.print();
}

// Prints one bill with its bank slip data (a TituloImpressaoDto).
function ImprimirBoleto01(titulo) {
    const t = titulo || {};
    const logo = t.logo ? `<img src="${escapeHtml(t.logo)}" style="max-height:60px"><br>` : "";
    const body = `${logo}<h1>${escapeHtml(t.nomeEmpresa)} ${escapeHtml(t.cnpjEmpresa)}</h1>` +
        `<h2>Fatura ${escapeHtml(t.numFatura)} - Referência ${escapeHtml(t.mesReferencia)}</h2>` +
        `<table>` +
        `<tr><th>Pagador</th><td>${escapeHtml(t.nomePagador)} - ${escapeHtml(t.cpfCnpjCliente)}</td></tr>` +
        `<tr><th>Endereço</th><td>${escapeHtml(t.endLogradouroCliente)}, ${escapeHtml(t.endBairroCliente)}, ${escapeHtml(t.endMunicipioUfCliente)} - ${escapeHtml(t.endCepCliente)}</td></tr>` +
        `<tr><th>Instalação</th><td>${escapeHtml(t.numInstalacao)} (${escapeHtml(t.tipoInstalacao)}) - Cliente ${escapeHtml(t.numCliente)}</td></tr>` +
        `<tr><th>Emissão / Vencimento</th><td>${escapeHtml(t.dataEmissao)} / ${escapeHtml(t.dataVencimento)}</td></tr>` +
        `<tr><th>Leituras</th><td>${escapeHtml(t.dataLeituraAnterior)} ${escapeHtml(t.leituraAnterior)} / ${escapeHtml(t.dataLeituraAtual)} ${escapeHtml(t.leituraAtual)} - próxima ${escapeHtml(t.dataProximaLeitura)}</td></tr>` +
        `<tr><th>Consumo</th><td>${escapeHtml(t.consumoTotal)} - ${formatMoney(t.valorConsumoTotal)}</td></tr>` +
        `<tr><th>Concessionária</th><td>${escapeHtml(t.consumoConcessionaria)} - ${formatMoney(t.valorConsumoConcessionaria)}</td></tr>` +
        `<tr><th>Injetado</th><td>${escapeHtml(t.injetado)}</td></tr>` +
        `<tr><th>Valor sem desconto</th><td>${formatMoney(t.valorSemDesconto)}</td></tr>` +
        `<tr><th>Desconto</th><td>${escapeHtml(t.desconto)} - ${formatMoney(t.descontoValor)}</td></tr>` +
        `<tr><th>Valor total</th><td><b>${formatMoney(t.valorTotal)}</b></td></tr>` +
        `</table>` +
        `<p>${[t.instrucao1, t.instrucao2, t.instrucao3, t.instrucao4, t.mensagem].filter(x => x).map(escapeHtml).join("<br>")}</p>` +
        `<p class="linha">${escapeHtml(t.linhaDigitavel)}</p>` +
        `<p class="linha">${escapeHtml(t.codigoBarras)}</p>`;
    openPrintable(`Fatura ${t.numFatura ?? ""}`, body);
}

// Prints a report (a RelatorioInadinplentesDTO): header, filters and the table of rows.
function ImprimirRelatorio(relatorio) {
    const r = relatorio || {};
    const colunas = r.colunas || {};
    const titulos = colunas.titulos || [];
    const tamanhos = colunas.tamanhos || [];
    const logo = r.logo ? `<img src="${escapeHtml(r.logo)}" style="max-height:60px"><br>` : "";
    const cabecalho = titulos.map((t, i) => `<th style="width:${escapeHtml(tamanhos[i] || "auto")}">${escapeHtml(t)}</th>`).join("");
    const linhas = (r.linhas || []).map(l => `<tr>${l.map(c => `<td>${escapeHtml(c)}</td>`).join("")}</tr>`).join("");
    const body = `${logo}<h1>${escapeHtml(r.titulo)}</h1>` +
        `<p>${escapeHtml(r.empresa)}<br>${escapeHtml(r.descricao)}<br>${escapeHtml(r.data)} - ${escapeHtml(r.usuario)}</p>` +
        `<p>${(r.filtros || []).map(escapeHtml).join("<br>")}</p>` +
        `<table><thead><tr>${cabecalho}</tr></thead><tbody>${linhas}</tbody></table>`;
    openPrintable(r.titulo || "Relatório", body);
}

// Draws the consumption values as a bar chart and returns it as base64 PNG; when an element with
// the given id exists, the chart is also shown in it.
function getGraficoConsumoB64(dados, elementId) {
    const valores = (Array.isArray(dados) ? dados : []).map(d => Number(typeof d === "object" && d !== null ? (d.valor ?? d.consumo ?? 0) : d) || 0);
    const canvas = document.createElement("canvas");
    canvas.width = 400;
    canvas.height = 200;
    const context = canvas.getContext("2d");
    context.fillStyle = "#ffffff";
    context.fillRect(0, 0, canvas.width, canvas.height);
    const maximo = Math.max(1, ...valores);
    const largura = valores.length ? canvas.width / valores.length : canvas.width;
    context.fillStyle = "#f0a020";
    valores.forEach((v, i) => {
        const altura = (v / maximo) * (canvas.height - 10);
        context.fillRect(i * largura + 2, canvas.height - altura, largura - 4, altura);
    });
    const dataUrl = canvas.toDataURL("image/png");
    const element = elementId ? document.getElementById(elementId) : null;
    if (element) {
        element.innerHTML = `<img src="${dataUrl}">`;
    }
    return dataUrl.split(",")[1];
}
