/*
 * Init reads the current server and its world and works in three steps. It verifies the factories
 * of the abstract tag bases, registers the script helpers as compile-context extenders, and then
 * maps each tag factory to its markup names with AddAlias. Three factories get two names:
 * valdaza_page, and both page-parameter tags, which are known in camel-case and underscore
 * spellings.
 */
namespace Valdaza.Kernel.Tags.Render
{
	using Valdaza.Kernel.Core.Server;
	using Valdaza.Kernel.Tags.Render.Helpers;

	/// <summary>
	/// Registers the render tag set with the server world: each tag under "valdaza-render:&lt;tag&gt;",
	/// the page also under the bare name "page" (the root of a page resource), and the "session"
	/// and "popup" objects of the scripts.
	/// </summary>
	public class RenderTagsPackage
	{
		/// <summary>
		/// Static, with no state of its own. Everything it registers goes into the server and world
		/// it reads at the start.
		/// </summary>
		public static void Init()
		{
			// Uses the static ValdazaServer.Server instance and the world it holds, so the aliases
			// land in that world.
			ValdazaServer server = ValdazaServer.Server;
			ValdazaWorld world = server.World;

			// The abstract bases are only verified: no markup names them.
			valdaza_formelement.FACTORY.Verify();
			// Verify is called on the factories but none of them receives an alias.
			valdaza_formelement_chained.FACTORY.Verify();
			valdaza_linebreak.FACTORY.Verify();
			valdaza_listBase.FACTORY.Verify();

			// Each call gets a new helper instance, under the names "session" and "popup".
			server.RegisterCompileContextExtenders("session", new SessionScriptHelper());
			server.RegisterCompileContextExtenders("popup", new PopupScriptHelper());

			// The same page factory is registered again below as "valdaza-render:page", so both
			// names give a page element.
			world.AddAlias(valdaza_page.FACTORY, "page");
			world.AddAlias(valdaza_anchor.FACTORY, "valdaza-render:anchor");
			world.AddAlias(valdaza_br.FACTORY, "valdaza-render:br");
			world.AddAlias(valdaza_button.FACTORY, "valdaza-render:button");
			world.AddAlias(valdaza_calendar.FACTORY, "valdaza-render:calendar");
			world.AddAlias(valdaza_caption.FACTORY, "valdaza-render:caption");
			world.AddAlias(valdaza_checkbox.FACTORY, "valdaza-render:checkbox");
			world.AddAlias(valdaza_combobox.FACTORY, "valdaza-render:combobox");
			world.AddAlias(valdaza_criterias.FACTORY, "valdaza-render:criterias");
			world.AddAlias(valdaza_custom.FACTORY, "valdaza-render:custom");
			world.AddAlias(valdaza_date.FACTORY, "valdaza-render:date");
			world.AddAlias(valdaza_dynimage.FACTORY, "valdaza-render:dynimage");
			world.AddAlias(valdaza_edit.FACTORY, "valdaza-render:edit");
			world.AddAlias(valdaza_error.FACTORY, "valdaza-render:error");
			world.AddAlias(valdaza_eval.FACTORY, "valdaza-render:eval");
			world.AddAlias(valdaza_fileselector.FACTORY, "valdaza-render:fileselector");
			world.AddAlias(valdaza_form.FACTORY, "valdaza-render:form");
			world.AddAlias(valdaza_frame.FACTORY, "valdaza-render:frame");
			world.AddAlias(valdaza_grid.FACTORY, "valdaza-render:grid");
			world.AddAlias(valdaza_group.FACTORY, "valdaza-render:group");
			world.AddAlias(valdaza_heading.FACTORY, "valdaza-render:heading");
			world.AddAlias(valdaza_hidden.FACTORY, "valdaza-render:hidden");
			world.AddAlias(valdaza_hr.FACTORY, "valdaza-render:hr");
			world.AddAlias(valdaza_image.FACTORY, "valdaza-render:image");
			world.AddAlias(valdaza_imagebrowser.FACTORY, "valdaza-render:imagebrowser");
			world.AddAlias(valdaza_include.FACTORY, "valdaza-render:include");
			world.AddAlias(valdaza_includepopup.FACTORY, "valdaza-render:includepopup");
			world.AddAlias(valdaza_label.FACTORY, "valdaza-render:label");
			world.AddAlias(valdaza_layout.FACTORY, "valdaza-render:layout");
			world.AddAlias(valdaza_list.FACTORY, "valdaza-render:list");
			world.AddAlias(valdaza_menu.FACTORY, "valdaza-render:menu");
			world.AddAlias(valdaza_menuext.FACTORY, "valdaza-render:menuext");
			// Registered separately from menuext, with its own factory and markup name.
			world.AddAlias(valdaza_menuextV2.FACTORY, "valdaza-render:menuextV2");
			world.AddAlias(valdaza_merge.FACTORY, "valdaza-render:merge");
			world.AddAlias(valdaza_navigator.FACTORY, "valdaza-render:navigator");
			world.AddAlias(valdaza_number.FACTORY, "valdaza-render:number");
			world.AddAlias(valdaza_page.FACTORY, "valdaza-render:page");
			// Camel-case spellings of the page-parameter tags. The underscore forms added below
			// map to the same factories.
			world.AddAlias(valdaza_page_param.FACTORY, "valdaza-render:pageParam");
			world.AddAlias(valdaza_page_params.FACTORY, "valdaza-render:pageParams");
			// The page parameters also under the names the element XML writer gives them.
			world.AddAlias(valdaza_page_param.FACTORY, "valdaza-render:page_param");
			// Either spelling in markup resolves to valdaza_page_params.
			world.AddAlias(valdaza_page_params.FACTORY, "valdaza-render:page_params");
			world.AddAlias(valdaza_panel.FACTORY, "valdaza-render:panel");
			world.AddAlias(valdaza_paper.FACTORY, "valdaza-render:paper");
			world.AddAlias(valdaza_password.FACTORY, "valdaza-render:password");
			world.AddAlias(valdaza_print.FACTORY, "valdaza-render:print");
			world.AddAlias(valdaza_progressbar.FACTORY, "valdaza-render:progressbar");
			world.AddAlias(valdaza_radio.FACTORY, "valdaza-render:radio");
			world.AddAlias(valdaza_region.FACTORY, "valdaza-render:region");
			world.AddAlias(valdaza_script.FACTORY, "valdaza-render:script");
			world.AddAlias(valdaza_search.FACTORY, "valdaza-render:search");
			world.AddAlias(valdaza_section.FACTORY, "valdaza-render:section");
			world.AddAlias(valdaza_separator.FACTORY, "valdaza-render:separator");
			world.AddAlias(valdaza_tracker.FACTORY, "valdaza-render:tracker");
			world.AddAlias(valdaza_treeview.FACTORY, "valdaza-render:treeview");
			world.AddAlias(valdaza_validate.FACTORY, "valdaza-render:validate");
			// The last alias. Tags without a line here have no markup name in this world.
			world.AddAlias(valdaza_xml.FACTORY, "valdaza-render:xml");
		}
	}
}
