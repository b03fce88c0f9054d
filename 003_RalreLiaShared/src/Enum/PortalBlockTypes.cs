/*
 * Portal block kinds numbered 0 to 6, with AuthRule set apart at 10.
 */
namespace RalreLia.Shared.Enum;

public enum PortalBlockTypes
{
	NotSet = 0,
	Banner = 1,
	Nav = 2,
	Css = 3,
	Js = 4,
	Footer = 5,
	HtmlHead = 6,
	AuthRule = 10
}
