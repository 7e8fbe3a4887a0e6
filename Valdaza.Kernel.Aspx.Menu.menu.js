// Menu/menu.js: the menus of the pages (the menu tags' device elements are the next issue's); the engine
// includes it in every page.
