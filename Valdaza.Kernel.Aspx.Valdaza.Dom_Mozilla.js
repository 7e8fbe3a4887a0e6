// Valdaza/Dom_Mozilla.js: the page's elements, for the browsers of the standard DOM (the device "MOZ").

function dom_getElement(id) {
    return document.getElementById(id);
}

function dom_getElements(name) {
    return document.getElementsByName(name);
}

function dom_getFormElement(formName, name) {
    var form = document.forms[formName];
    return form == null ? null : form.elements[name];
}

function dom_focusElement(id) {
    var element = dom_getElement(id);
    if (element != null) element.focus();
}

function dom_showElement(id, show) {
    var element = dom_getElement(id);
    if (element != null) element.style.display = show ? "" : "none";
}

// Clears the error shown for a field.
function dom_resetElement(name, errorId) {
    var error = dom_getElement(errorId);
    if (error != null) error.textContent = "";
}

// Shows the error of a field in its error element.
function dom_showInlineError(name, errorId, message) {
    var error = dom_getElement(errorId);
    if (error != null) error.textContent = message;
    else alert(message);
}

function dom_showMessageError(message) {
    alert(message);
}

function dom_getLanguage() {
    return navigator.language;
}

function dom_onSetActiveCheck(element) {
    return element != null && !element.disabled;
}

function dom_resetForms() {
    for (var i = 0; i < document.forms.length; i++) document.forms[i].reset();
}

function dom_setAbsElementPos(id, left, top) {
    var element = dom_getElement(id);
    if (element != null) {
        element.style.position = "absolute";
        element.style.left = left + "px";
        element.style.top = top + "px";
    }
}

function dom_setElementWidthHeight(id, width, height) {
    var element = dom_getElement(id);
    if (element != null) {
        element.style.width = width + "px";
        element.style.height = height + "px";
    }
}

// True when the page's scripts run (a check the server's pages make).
function dom_valdazaCheck() {
    return true;
}
