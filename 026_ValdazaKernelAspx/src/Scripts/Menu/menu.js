// Menu/menu.js: the menus of the pages, which the html device writes as nested lists of links that need no script;
// the engine includes it in every page.
