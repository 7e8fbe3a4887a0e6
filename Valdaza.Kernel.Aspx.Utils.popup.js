// Utils/popup.js: pages opened in a popup window.

function openPopup(url, name, options) {
    var popup = window.open(url, name, options);
    if (popup != null) popup.focus();
    return popup;
}

function closePopup() {
    window.close();
}
