// Valdaza/Form.js: the forms of the html device (submit, field values, client validation).

// Records the element that submits the form.
function browser_submitSource(source, formName) {
    var form = document.forms[formName];
    if (form != null) form.__valdaza_source = source;
}

// Before a submit: upper-cased fields, check boxes and radio buttons.
function browser_precheck(name, formName, type, isUpper) {
    var field = _browser.getFormElement(formName, name);
    if (field != null && isUpper && field.value != null) field.value = field.value.toUpperCase();
}

function browser_checkNumericInput(field, isDecimal) {
    var pattern = isDecimal ? new RegExp("^-?[0-9 ]*([" + _browser.DEC_SEP + "][0-9]*)?$") : /^-?[0-9 ]*$/;
    return pattern.test(field.value);
}

function browser_get_FieldValue(formName, name) {
    var field = _browser.getFormElement(formName, name);
    if (field == null) return null;
    if (field.type == "checkbox") return field.checked ? field.value : "";
    return field.value;
}

function browser_set_FieldValue(formName, name, value) {
    var field = _browser.getFormElement(formName, name);
    if (field != null) field.value = value;
}

// Checks a field against a rule (type: Mandatory, Length, Type, Positive; fieldType: Integer, Decimal, Date);
// shows the message and returns false when it fails.
function browser_validate(formName, name, type, fieldType, operator, value, message) {
    var text = browser_get_FieldValue(formName, name);
    var ok = true;
    if (type == "Mandatory") ok = text != null && text.length > 0;
    else if (text == null || text.length == 0) ok = true;
    else if (type == "Length") ok = eval(text.length + " " + operator + " " + value);
    else if (type == "Positive") ok = parseFloat(text.replace(_browser.DEC_SEP, ".")) >= 0;
    else if (fieldType == "Integer") ok = /^-?[0-9 ]+$/.test(text);
    else if (fieldType == "Decimal") ok = browser_checkNumericInput({ value: text }, true);
    else if (fieldType == "Date") ok = browser_isValidDate(text);
    if (!ok) _browser.showInlineError(name, name + "Error", message);
    return ok;
}

function browser_getDateFormat() {
    return "dd/MM/yyyy";
}

function browser_parseDate(text) {
    var parts = /^([0-9]{1,2})\/([0-9]{1,2})\/([0-9]{4})$/.exec(text);
    if (parts == null) return null;
    var date = new Date(parts[3], parts[2] - 1, parts[1]);
    return date.getDate() == parts[1] && date.getMonth() == parts[2] - 1 ? date : null;
}

function browser_isValidDate(text) {
    return browser_parseDate(text) != null;
}
