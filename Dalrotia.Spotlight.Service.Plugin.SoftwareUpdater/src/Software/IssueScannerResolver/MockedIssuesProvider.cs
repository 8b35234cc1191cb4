/*
 * Produces a fixed, in-memory set of outdated-software issue records as an IssueStorage, without
 * reading from any scanner, file or network. GetIssueStorage builds five
 * OutdatedSoftwareIssueDetail objects in a collection initializer. It passes each icon argument
 * through GetImage, which decodes Base64 text and yields an empty Maybe when decoding fails. Both
 * members are static and share no state, so they may be called in any order and any number of
 * times. Each call decodes all five icons again and returns new objects.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
  using System;

  using Dalrotia.Functional;
  using Dalrotia.Spotlight.Common.Interface.Issues;
  using Dalrotia.Spotlight.Common.Interface.Issues.Details;

  /// <summary>
  /// Supplies fixed sample outdated-program entries for testing, so nothing here comes from a real
  /// scan.
  /// </summary>
  internal static class MockedIssuesProvider
  {
    /// <summary>
    /// Builds a new list on every call, so callers may change it freely. Each entry gets an
    /// identifier string, an Undefined state, a display name, an optional icon, the installed and
    /// the available version, and a severity. Together the five entries cover every UpdateSeverity
    /// value from Undefined to Severe, which lets the display of each level be checked without a
    /// live scan. Only the first entry carries a non-Base64 icon string, on purpose, to exercise
    /// the default-icon path; the others pass real encoded images that decode to bytes. Version
    /// strings are kept as text and are not parsed here, so uneven formats such as "70.0.3538" and
    /// "4.1" are both acceptable. Keep the identifiers unique if new entries are added, since other
    /// code may tell issues apart by them.
    /// </summary>
    public static IssueStorage GetIssueStorage()
    {
      // The collection initializer calls IssueStorage's Add once per entry, in the order written,
      // so the result holds five details with severities Low, Moderate, Critical, Important and
      // None, in that order, which is not sorted by level. Arguments are positional: identifier,
      // state, display name, icon, installed version, available version, severity. Every entry
      // uses State.Detected. GetImage is evaluated while each argument list is built, and it
      // catches its own failures, so a bad icon string never stops the list from being built; that
      // entry just gets an empty icon.
      return new IssueStorage
               {
                 new OutdatedSoftwareIssueDetail(
                   @"2-82-1670-18463",
                   State.Detected,
                   @"Mozilla Firefox 63.0 (x64 en-US)",
                   GetImage(
                     @"NonBase64String should fallback to default icon"),
                   @"63.0",
                   @"64.0",
                   UpdateSeverity.Low),
                 new OutdatedSoftwareIssueDetail(
                   @"13-67-1681-18590",
                   State.Detected,
                   @"Google Chrome",
                   GetImage(
                     @"iVBORw0KGgoAAAANSUhEUgAAACgAAAAoCAYAAACM/rhtAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAAEnQAABJ0Ad5mH3gAAAmuSURBVFhH3dh5UJT3GQdwmk4ydaYTlVCVKF4xbcem/ccawGNfdhfX5UZwYRdEQY1Gm0bNZSbH0Jl0ktrcI0GRGwwz4pEYS0yNRkdRWFhAKxrciwVtkGs5dhWBdb99fu++L7ysC2on7R95Zr7z7uu87vvx+R3vu/r9pOtmStT8Zm2MujkpSmvTxj7XrI3eYdXFbmvWRWdYkiISzZoIhSlOFSRc/v+p1jWqBQR53qKLKbEmrNBbVq1osaxSdVKc9HmYMmSJV/aZ45Q3zbFyizlGcb55tXqfJUGZaNGETxa+5sevVo1mki055gVLUuQVS4Kqz5ygchEGlvjw0cQpPYmV8zHHhMEczSIfMkVx3Za48FO26HAl/PweEb72xyljsvyp5tS4E5ZE9bAlcaWbgPCJi1WMhMeJYcgoDqYomZuOg5ZE1ZHram6W8PX/fRlT1Y9bk6PTaJ51WxPVYOFxInBCpLSDHqA5SgZz5HKYI5aza4zW6DCuUaN5TLjdw5VtTcw8a3JMljUp0mld7cFZE1fyGUFKceMBJR0cg+QjM5ljlJvY9BFu+2BlVKsfv7ZalWVKVN/mcb6A484/D25coNBBMcaI5e107fpyjebnwu3vX/VR8rWN8eFOI0HEob0vUER6A30NsRSpXkbnXJc5JlQh3H7iKk5bOrs6VmG/FMOhiW5qTiCUpIMPNv+ERTIGx7rnBSScSb2UD83H9lZFyEyB4btmlWsmRe/OqDwaLYOB/rWNdKNrdHOxc+MCheGlvQ9mhqPumQhoIpwn/Ar2hHAj4YHLYCSgceUSdm0hFi16VODcW0+Xb31h/v6Nw5tfjcepiKVooC+8QjczMgSDSXFCzKnxsO58ES3v/xUt2R/fbdnzodv60dswZqbj6nYO378YiibKtW2hMG4PhWmHJ+aXQmClNL8SDNurwWjdGYLWN0I6evYuUwqcsTWrZMOC+WXPXZn3+Ub34j1rsVurRGXEMlyioblKXTHFEVKEEdjM0G+9jJvfnUDXtSbY29rQY7e7e3u63T0d19Flu4gfGg6i+YsMNBc9i9bSZ3Hj82D8uywYbQeC0XkoBL1fhsD5jxDc/joUd46HYuCfoa7Bb5ftgcHHE+c3ZVueJ1zf3P0b8VTJBqTvjMcRAtbQXGmkITKyuSXgTHS0ZX8M+43r+KG9B8dq+/GXgw5sLXDiT4UOfHCsH/qmfnTb7ejpsKHtXCZ+OLQEnV8tQf/xpRg4uRzDZ5bDdZZyTgZXpQx3L9Cxis6rZQbo5b8TWKO1oGxT8dzSjS4GZAnOSsOnSWH4luZGQ+QyXGVzKp7mGgFpKNHb1Ynmtj7sLHMg/iMnYj50IvqD0cTR+ftfOdDR3Ye+ThtuG7bDdT4M7gtyuKvpWE1HvRyoVQAGOtbRkcWgdKBetUJgeWp2+cZ5s/dvqJ6zfwPEMKTuzVUoV4fitCqUhno5mqiLzW+/gh7qHMNtpW55w1ii3ncikhLxdydeKHKgha513DiD4Xod3IZwglDqpVF6wiMZVv4WLoSMbt5zSzepZpdk2GaXrh8BsizMS0dmejgqwoNRqVqCxuRomnPf0rD28p3zhklxYhjyncPUyc5ODFx7D+76CC+cFMjj6LP8GAxcgMAj4P4NyYTrYEDvLP0kFUWRoTi5IgSXXtqCLmMTP+fYsHrDfOFYdFlO6K/1o7/1G9y9uEoCE3Di8IrAOnkdGrkZAo+GuHj9c0GlGQ7KGBw7n1OSgbTX43FcuRiN72Wi52YbvyAmGlopTr3LiVi69sD5fvR1mOC6qL0XKO0eH0UrLknedoL2Z+yYXZoxLKLEiND5RRnYraGN+5Nd6KOVuSV/LMy7a+KR4cTz3JMO9PV0YKghZSxupHtjungbDdxcgUfA0vXbgkrTh6Q478S9sxr6T3ehl4BsKxGHVDq0YtekYchIOuadIqC9nYA6H0Bp9ygGuQNVEuCTJevSZ5ak984qSYfPEPDpvLXILnwXXbSC2T7na0i9kQzHwubr0Roa4pv/oiHWjOLGBYaZ0aAYfS7PKE5PIGAbBb7CkEHF6VhX8hqMpkZ+E2b7nIiTwsRhVVNW0meWNZ858X1LPxy2w3A3xE6MqwvDXQN3HlWK6QLPz29m0Vr5kyXpZm/Yk8Xr+Ijnvy5ej6P1J4a6uuxutgl7d0wMQ4o4lj0nHOjubh+6feUNl7t+xQTAMD5368IOolHlL/D8/PxLU2cFFq09L4ImSmzFO7B23OCfEGwT9oZ547YVO9Bp70Nby9lBZ712eBQmRgoUkAbuVZzmfiHwPDWjIH1fYHHaUGDxWojxxol/vu1sDiyEZE8ItgnrdnsebQzJFkQczTk2rKxzDGe80QSj4WXqmtC9CXB3azn7sEF+78vrjIK0hBlFad1SoJgZXgkkrOabv+FrUw2ud3Txc5Ltc2wrYauVLQg251rbb+LI5bMo/u51DBpWEkDaOW+gMLy13CnUKOcLrNGamqOZHFiUdpKQboaYXpQ2AmKfvTOtaA0WlW/HtjM5ONJUie/bbGi3d6GtuwOG1ibkGiqg++JdLM7bDFtVNN18vM55YHwM3J0hfdibaBznl960wlTl9MK0QW+MLygDsvCLp2wz/nDgz/jjwR1YRHmmdCvm52RgWpYWpRWJ9PylbWXCznF8aPW23DFwvxU4Pioz85HA/NTDUogUI82vfCSgMNWTHB0CspIRuk+DW3VRdHNfMCnQgxyskmUBfj8TNL6LrejphWuMvlDSjIsroOzVIig7GVWn46h7vrYTKY6jVzAOw7Wyy9BLXhAmqoB8HUfDbRoPMwYkyROFKXiiIAUB2Vq8eTgRjlpatT5xYtc8QFeN7NydasVC4fb3r4WZmsem5a/ZRN1o94VhEOlnEebPkquDrCgJl85Gwv0AuOFaruZWjWzxfYfWu9hPUP887fqA/JQuXzAeQxkBUth5QK4WmV8mYMjAujcejF752bDqZed4XPlD/K/CmKK/OLlAqwjITWmXQkSMCJxaoBvJ7ws0MFZGCihvoGe18p2rll1mw/rQnfNVk4o0MwNydYX++bp2QrmkKBHKMiVfi9cO0Rsz+80xBuYJbSN3XDW0lehptT7ognjgytn06BN5SXIa9mz/vBTD1DytQ0ROKdDyCSlJQm8N/ebwgg3VcHZXTdh3d6q4t9g+96N0bbxiT5yp2UnPTMvVrpiSn/z2lDxtBS2M+ql7k65XnIizD+nljqFqzjKol1UN6rnDrjrZawPVcsVApfypcZ8Q/6tiC+mXObqAgJzUwKmfJQddORU5Z4DehG+d5max9zlcUPnf81by0yo/v/8AGBB5SLjGXsoAAAAASUVORK5CYII="),
                   @"70.0.3538",
                   @"71.0.3538",
                   UpdateSeverity.Moderate),
                 new OutdatedSoftwareIssueDetail(
                   @"47-158-1586-18100",
                   State.Detected,
                   @"VLC media player",
                   GetImage(
                     @"iVBORw0KGgoAAAANSUhEUgAAACgAAAAoCAYAAACM/rhtAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAAEnQAABJ0Ad5mH3gAAAoDSURBVFhHzVgLVJRlGv6Gi2mYty4a1e5aZ2s722k7W512t1K0TNNKNCkz3bKM1eximre84K6WlpqaobKoIDiIA6IococJucNwH2YGZrgMd2QARRFE4NnnG35XN7eTu0ex95znfN/3z/e93/O97///7/OPuBGm8RCOaR5ihO5tca/WQ4yKmS1ceFnV9+svwBJm3jbe/L4qxPqhSK9cpEoumKtaF+kx+G7l51trGo/7B6XNdgxsXCounV8m0LFeoHS+qjb6Ncdx+CVE8cDkwY/mzXPQ2b4QOPc5Cf5DoHKh6IlxH7DUb6wYqEy7dXZ06iB3/QKHupZVJLhE4AIJNrCNmzFAo3lpyAhl2q0xrddYpxiPgWvMn6i6WleQ4GISXCfQwn7yDMcq9fS7fqtMvTW2davXiDjvZeHm/bPQfHA2mra/iLagmWjwex3aTXN6NT7ffqrRaByV6f1vYSdPPqxNTq8tLTGi1GJBTVkxLGwNBj3Ss3OwXx0c5aXRDFCm978FqDUzE5JSeozmclTVNcBoqWDbCAPbpLRsxCeltO7cu9dVmd7/ti8waHNOgR7l1moUl5Sh/nSTnaQkXGgsQcDhUISdjFqsTO9f8/HxcY6IjavSFRTBRFLWmjqYzIxgbb19nJGTj7SsXOzy9TsGoP/fh+u3bH8uIjquq4iRslRYYSbKq2pQVlltJ5inN0Kbko7gsPB2dWjEg8qy/jP/HRu9Y09lQl9agTJrDVNbCWttA0orqmAqszLFFiSk5yIqMRneaxfOVZb1j22eIFyCXxlmylOvRUlmFEpMeqa41v5wyIfFZLagIFMLXbQa8SunYP/4QQFc1n9p9pk8/C8nXhadxnlOqF9+G5rW34OmDY/AtvUJtHz3OFq3j8aZ9YNRM98ZWdMcEPS8yrBj0qj+Ew/+E1w2aqeJbtMCgfqlrBwsbWcXCpz/TKCdNfnC31lVWFHqPhbIe1Pg6HhVo89LQ8cpy2+ubZs6dNih8Q5ZmW+LXjMJNpBgM0vcmU8E2igWzq8mSdbjc8RpXte/LRA1UXTsG+O0ROpGxc3Nsz2Thr5wfJKqMecdgbIPBSiz0LzoKoIUDZLgecLGsYnzEqaI3oAxjoE73V3vVNzcPNvr5uQVN1W0578rUM602gl+qhBkqs8xxeeZ3nNMcwv1oeU9CoepAkFujjm7xro8pri5ObZ59gSXIDeHo0mvi57CuQIVkiCj1ExyZ3i/nb1M0KsvxVLVVHwgkDFdQOOmat3z3G2TbqqI9dkf+HTQ568Wp707Evr3nGElQXmf2di2SoLsnyOp82sJRvDMSoHq+QK6NwYidPbj8F7z6TpWoNsVdzfWZLnaF6CeGxoe0ZJ23B8Zuxai3Hs6ajY+hYaVD6FpxSi0rLoLrevuRuvG+2Db/DDqvxuDom9eRqrPChw+6A/fAwezvvfzG6W4vLEWEBDg4rPff/eJqJjehFOpKNQboNNlwZiTBHNmNPSJwajLPoaSpCCYM9hmxyA9OQH5uTpEJyQhIiYBwaFH23z2BTxDdzc+zSu/3HF34OEjcSSI3PwCnErNQImlnCqGVcNQwnJXjfziEiqbGhhKy5BbZLC3lFzIyslDVFwi9voH4qAm7EutVuukuP3/Tefj6Vz11cNPV+yeMK1s0yMzUrd6fHJIE9KWlJKG2AQtBWqZfWO9qZTioBy5hcV2JZNPkWAotbDclSE5IxtG9iW5mIRERMbGY9P6Ndmh7/xqzomZQ2dEvvvryTHzR97D7f73iFZt+f3E5mWDKht5k5fN4kcQa6r6cAhi4hORR4mVkp6JEtZcvdGEPEZLKpr8YhPbKkbVDKkTDSYztMmpyM7NR2ziDwgKPYojoaE44DYEP4znS5yvH92cEb5xng8OVba9PpPRO7122JrmJQ4Xa/9GRx4CwdNH40SomhIqDWmZ2fY0F+qLUWQwoZCQkTSSsIHkZL+g2EiSRfYoJ6dlIF6bhPCoWGxf+RG8nxqIyLEC+a8JFM0aUK3zvPd3ytbXZ1W+fxphW3tXuKwQ1fI95i4Q+KwTYhaNQWqEGqfSsyinSu33WSGjpqcmLOBDU1peYScrNaIknkFyMrqJqVnQxsfgyIYFCJriCu8nVDj6nEAOCRrfED26RaPnaTw8rr8MNn7zwENNq12sNhKsZYqjJ7ESPMuK4O6E3A9GotB7LnIOfwVDQRYKioqg05ei1FqL7GKLvS0oqUBWPlNsMCAlKhh5mq+R/dkf8MPU23HMTYU9fxQIG0OCPLjpDWboo5GhOs8nnZXtf97qvn9icssqVXcT1UkN660kFzZOIJUVIf8tgZI5jih/3wlVi+9A+apHYdk2DeZds1AVvgFlfvNgPfAeqr0nomHDb3B6+QDUL3CC4S0VUl4VOPmCwP6nBEJIsGAGCdJfmadzU6bX09f/fmza+ejOM2tYIVhnpWQ6QafHeVPLklVAhyZZh5n6aqqZWpa8+r+yorC1zWN5Y8RbP2IVYfRbWfqkFKvn2DSH6/lQRL8ooH5GIIZZMdNPJf00s/rUB790farbFvnxkLZtd5S3sZa2UplIlHsyelP6NigkwVI6ruA1SbCaxCTJBm50mg+ULHs21uYWRl/KsCYKiXpmwcxD6JhS7USBFPqq4sFbGYS2DQId26mAAkcnXNdHfmP4zEnt21Q97d+wrn7JmvoVsZ6igFGwMApGCtASvnYslFFWKpUqblxLwg2MXiNJNzGCNs6VAsJGEo0kXE/ilZwr11t5EHnoC1+TFPe4sE2gc7fAxX3O7WfTl/78XyVngx73vejNRTt4sm/70MkTdpBoO8WolFSSRD03rCXJWhKsYyvHje8ziiRpY2SbSaxFRompPstbpZ0SrIMH7qCI6CSxi9+z/Y5g27VXoOcA58S98qFC47+bLWPHkE6/wdZuLujaQ+wieLpL/6RDSZZp79rEMdFNwl1y0+WMMFPZxoidJaE2EmqnDuxk+uS8HkZIopuHvMioyX+/Lkmf3OOSL7GPv5Fc72H6O+4a5uXl5aDQudba499y7z6o6uoNotMAwr/vZD2Bff2Lm+mExC5xo272e0i6lxvbIfuXQUKXr/cQ3Vu4TkZNHo4R6z3E6woksd4QiqXjHEc6my8ULX5AoXOtdR570Bexrt2IcQWiiEilleNoV/SGuZIscYDwV9of938MOV9CTWjoQ/qLV5BAJBJa4hR/T7mvue3kY+4KnWtNv8QxpXj5sF7DyuEwrFAg+18okP3lxLI+GCWWXoXL164G59tBX0b6MK7+CawZDv3qIR3Zi50+Vuhca74vD38zcNzQ3YHPqwIC/yzUGrcBQSdeuzMoYuqIQxIniSj3OwnZXulHuw+7gulXEPsTiPt3nz7o88hYR3XIeMeAkEnDtuyddv9Pf7d4eQkHnyeF89XQed58XN5LO1Y4/ec3ixD/As4erYtyfvMsAAAAAElFTkSuQmCC"),
                   @"3.0.4",
                   @"3.1.4",
                   UpdateSeverity.Critical),
                 new OutdatedSoftwareIssueDetail(
                   @"48-15-302-3787",
                   State.Detected,
                   @"FileZilla Client 3.26.2",
                   GetImage(
                     @"iVBORw0KGgoAAAANSUhEUgAAACgAAAAoCAYAAACM/rhtAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAAEnQAABJ0Ad5mH3gAAAc5SURBVFhHzZhpTBVXFMcP4m7UELVuiYnVmNiaoKZVo1VjbVyrqXVtYqx+aWKMMW3dWm3TxDZd3bCioGwCiiyCisATUUARUUFARUAUkE3WxyKLbznp/z7mvc7Mu1C0fIDk9+beM2ebO+cuA4m/BKJjoBysere9/z54Bfw/IXLzb5fdBnlfES0VNsFEWxSdU1uIXA8QvYN2AXiB9nuQCZtfQAN0fxQ2sJ2BfhYohs8+8N0X7aOgGdj84mch2nkgQvTpOtFxRYGBMD4Inij9OhAEzit9C7gHxAOVKrJq4A+ugtfABG4BL1AG7DqeIAmI+0IWA3xApdIX/kTsVGAFQs9PJFiPhlDoiTSKBNejkaO70RMQI7qJlJrzUN3oKUSMJ3KhayjoeKJ8XFkP5I62MLrerx/fUBBte199lbXV/YRevTQx7KhjKVRCNpPwY70KwX+ROGwYv8rP59bKyrempayMM5YtsyUjiyHBSvg5Z8BEAdwZ9+bPZ6vFwlar9a1pKS3l1BkzpP4ltIBw+phoWBxRaCyEnZG/f7806JtQk5zMSRMnSv1LSERuo+gUJkkM0QXAnVEVHy8N+iaU+PnxteHDpf4l3EFurnSF6EE0BJ0R06cPmxsanAKaW1rY1NzcNZqaOGfvXr7i6iqN0QF5hJ/iS9ghAHdE8rRpTslZzGbO2LiR7yxZ0iVSFy3i+HHjpP47wApKaTPR8otE6YA7ImvrVqcEm0tK+BJGQ6bfTRR8SfS5bT+OxL4JWEYUKPb3d0qwNCJCqt+N4OXi7yTR1gtEFYBlRPXvz7X37zslmL1rl1S/G6n3JNopzjSWcAg64urkydxUWKhNEPWXggX34pAh3cPgwYw8ZPHNWAnJNwzHIcAybq9ezS3YBfQJNuTlsTE7u1uoiInhCKwUutiN53HUoy+w1ogGYBkPsUC/xhKhSbCbKT5/nkMx4XSxE9biUEvfEo09h1U7BEI9Yai/5wEBbDaZpI67BWyf6Tt2cIiLiz7+w2+IJhCSKz+L0ytgPRexbpVjB7H8zz24M15huTLMmmWLh1xsKPHNoEJ8W1QGIUHAegxz5nAdakTtsLW+nouxxOR6eHSNY8e4TGyTuocUD92IyXdzwwYOxuuVxLeAavqaaFIgUQpgPcJYP0Gq797l6KlTnXRlBCGwYe5cNj5+rPEhqH/6lFM2beJgTA6ZLXiC3NzFUu0SQBQAWE1g7958f/dutujqrzA8nMPGjNHoyghEcjdWruS6R4809oKGggK+sXatLYbMViF+lTgsoOGBT8CXgNWcdXPjXG9vjWOR7KNDh/hM374aXT0BODUnILlalIfYs9U+6nJy2LBwoU1HZqui3g87HKFhRsMKWE3Y+PFcfv26xnmr0cip27dr9PQI57ELFrDxyROn5IxILmbePPbDjJXZSjDR70TfnUYxAlYTiTprKi7WBGhAUcdhB9Hr2vHBqFyePZsbnj3T2IlEazCacTjR+EjsOqDpN6KfbfsxDobegO0IhasrVrC5rU0TqCojg0MnTXLoqfFBPcXhWCUeQm0jqE5P57ilS/k0Rk5m2wE4quIPk2SBN1GaF4S4srgKR3f37dMEEaPwIjaWfQcMsOnZseljJiasX89GfFSpbQQv09L4Er5nvOHTHsNup77qZSAXuS1GFVIBTjRmwHa8MQOfYa1TBzK/fs3Zhw87dOx4YeTi163jutxcp5orS0ri8OnTnWzs+OKgcGbUKPZCaUjuW8Bzcdx6fgICNd4YkXpdHZlwvL+2ebNGTziKXryYG4qKnHabl6mpHIo6VusLTg8dypdRi1lYxMVDJW/bxicwuno9hTL6iajXcbxvwHYCJ0ywjZg6YBu+SULc3R06nnB6EctFI7YqtZ4DJNxcVcUVSLQYpVGamMhGrH+m1laHTlNFBcetWePwqeZvovs/EPWjD4gGHyMKBmwnHDOxyGDQ8DQsjE8OHOjQ8cQoV2VmapN6Q6oePOCwmTMdPnUkfEjkRh5EfqAWsJ0Tgwax79ixGk6jVtQ6gpQ9e976pCNKohAj6wPfer8Kr0AQHUXnyFviPXIkl6Wk/BtYTJIuJCw+Q59GRnIk6tcDE1LmW8FKh4jmgKLDELwxmH3h2DVu4ns3WMzWESP4JD7Mz0yZwtGY2WkHDnBuaCgXihKJiuJMT082YKKdGj2ajyCxw6hjqd92asFiGoW18CD2Y8A9jAjk5kJ/EH2GTpbuZk+gCFvdWvGKq9Cx6m72FGrE6w0EbYogH5wCRUq/8U+iKFxjlb4FPAQBQDyYkNX9RRQObqFtAmaQAc5BZtcxoh2E610gdBj9myAU7VrRB9VAxM5U+hbcb/9PP0bRFxghXD8a7x2vfTr6YlRDphMN3wUZ+tnolywnWils9uGDHzKRcOASot5biMagXQaq0XaHzAXtg9AxfU/0q7D5lOgj9PNBzU6i/vDdH20vIBJahdhiwJagX4KrgYjoH992hL7IbqeuAAAAAElFTkSuQmCC"),
                   @"3.26.2",
                   @"4.1",
                   UpdateSeverity.Important),
                 new OutdatedSoftwareIssueDetail(
                   @"21-1-64-15763",
                   State.Detected,
                   @"7-Zip 16.04 (x64)",
                   GetImage(
                     @"iVBORw0KGgoAAAANSUhEUgAAACgAAAAoCAYAAACM/rhtAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAAEnQAABJ0Ad5mH3gAAAF7SURBVFhH7ZYxioNAFIYjrIvbimBnYScewhOkyU1SeQAbD2MnhHR6CW3EysIuRUBSzs7ozOxDZhMN4hiZH77G98/4EXTMQUVFZVosjL8xvjE8IQZtDBfD8zmCZVmiuq6lcL1eXws+Hg8kK0VR7EwwSRIUx/FbVFVFd5me2YLH4xEumEWapnSX6dm3oOd5/ewVrL+6oO/79OrzsP7qgrZtC1+GPM9pewjrQ0HROgZ8mRZ/Bh3H6Q92ltPpxGdQEK4ZA3uLCzZNQ5sIBUGANE3jM+mCt9uNtoZfDsoR4I3JnhDDMIS9xQTJd5OFPEeiDrwxjOu6vBOGIb06RLog+TKZptnPLctCl8uFToZIFSRy5CRg8yzL6OQvUgXHPVGkCZKjSNd1PoMvGMxiguSPJdmMcD6fhR0oCK/DtYT7/U5bCwpO4T/BMbC3P8G2bfvn7R26rqO7IOGcAXuzBdfOPgSjKOqPDhmMTgSx4Ib4LMEvzM/G0DAqKirPczj8AoiNwZQWq+uFAAAAAElFTkSuQmCC"),
                   @"16.04",
                   @"17.01",
                   UpdateSeverity.None)
               };
    }

    /// <summary>
    /// Turns a Base64 string into icon bytes, or None when decoding fails. The sample entries
    /// depend on this fallback: the Firefox entry deliberately passes text that is not valid
    /// Base64, and the missing image must then show up as the default icon rather than as an error.
    /// The bytes are not checked to be a valid image, only valid Base64.
    /// </summary>
    private static Maybe<byte[]> GetImage(string data)
    {
      // Convert.FromBase64String skips whitespace and needs the remaining length to be a multiple
      // of four, with at most two trailing '=' padding characters. Each four-character group
      // becomes three bytes, so a 40-character unpadded string yields 30 bytes. Input that breaks
      // these rules raises FormatException, which the catch below absorbs. Because the catch has
      // no filter, any other exception raised inside the try is swallowed too, and the caller
      // cannot tell a malformed string from another failure, since both give an empty Maybe.
      try
      {
        // Relies on the implicit conversion from byte[] to Maybe<byte[]>.
        return Convert.FromBase64String(data);
      }
      catch
      {
        // The catch-all turns bad input, such as a non-Base64 string or a wrong length, into None.
        // A null argument would end up here as well, instead of throwing to the caller.
        return Maybe.None;
      }
    }
  }
}
