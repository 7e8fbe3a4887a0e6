// Utils/calendar.js: the date picker of a date field (calendar tag); the date is written in the field as
// dd/MM/yyyy.

function calendar_show(fieldName) {
    var field = document.getElementsByName(fieldName)[0];
    if (field == null) return;
    var picker = document.createElement("input");
    picker.type = "date";
    var parts = /^([0-9]{1,2})\/([0-9]{1,2})\/([0-9]{4})$/.exec(field.value);
    if (parts != null) picker.value = parts[3] + "-" + ("0" + parts[2]).slice(-2) + "-" + ("0" + parts[1]).slice(-2);
    picker.onchange = function () {
        var date = picker.value.split("-");
        if (date.length == 3) field.value = date[2] + "/" + date[1] + "/" + date[0];
        picker.parentNode.removeChild(picker);
    };
    field.parentNode.insertBefore(picker, field.nextSibling);
    if (picker.showPicker) picker.showPicker();
}
