// The Admin scene (the level designers' stage editor) as the scene file holds it: the persistent manager object,
// the camera, Fingers, AdminManager with its prefabs (line manager, dot, line renderer, line-setting button), the
// board's parents, the picture and clear-animation renderers, the input fields and the inspector-wired buttons.
using DigitalRuby.FastLineRenderer;
using DigitalRubyShared;
using UnityEngine;
using UnityEngine.UI;

namespace LineArtPlayer
{
    /// <summary>
    /// Builds the Admin scene so that each object exists before anything refers to it. The board,
    /// the templates and the UI come first. AdminManager is added once all of them exist, and the
    /// buttons that name it as their target come after it.
    /// </summary>
    public static class AdminScene
    {
        public static void Build()
        {
            Managers.Build();

            Camera camera = Kit.Camera(100f);

            Kit.Obj("FingersScript").AddComponent<FingersScript>();

            // the board: the picture under the dots and lines, and the clear animation in front (shown by its test)
            SpriteRenderer picture = Kit.Add<SpriteRenderer>(Kit.Obj("Picture"), "sprite", Resources.Load("Pictures/house", typeof(Sprite)) as Sprite);
            GameObject clearObj = Kit.Obj("ClearAnimation");
            clearObj.transform.localPosition = new Vector3(0f, 0f, -4f);
            SpriteRenderer clearAnimation = clearObj.AddComponent<SpriteRenderer>();
            // Deactivated only after its SpriteRenderer is taken, so AdminManager still gets the
            // renderer while the object starts hidden.
            clearObj.SetActive(false);
            // Lines and Dots become AdminManager's lineParentTransform and btnParentTransform
            // below.
            Transform lines = Kit.Obj("Lines").transform;
            Transform dots = Kit.Obj("Dots").transform;

            // prefabs
            GameObject lineManager = Kit.Obj("LineManager");
            lineManager.AddComponent<LineManager>();
            // Each template gets its components before it goes to Kit.Prefab. AdminManager
            // receives this same GameObject, here as lineManagerObj.
            Kit.Prefab(lineManager);
            GameObject lineRenderer = Kit.Obj("LineRenderer");
            lineRenderer.AddComponent<FastLineRenderer>();
            Kit.Prefab(lineRenderer);
            // The dot template, which AdminManager receives as drawLineBtnObj.
            GameObject dot = Dot();
            Kit.Prefab(dot);

            Transform canvas = Kit.Ui("Canvas").transform;
            // The list sits at x -560 and the edit panel at x 560, on opposite sides of the canvas
            // centre. AdminManager gets the list's RectTransform, not its GameObject, as
            // lineManagerOptionBtnParentObj.
            Transform lineList = Kit.Ui("LineSettingList", canvas, -560f, 300f).transform;
            GameObject lineSetting = LineSetting();
            Kit.Prefab(lineSetting);

            Transform panel = Kit.Ui("EditPanel", canvas, 560f, 0f).transform;
            InputField number = Kit.Input("NumberInput", panel);
            InputField key = Kit.Input("KeyInput", panel);
            InputField frame = Kit.Input("FrameInput", panel);
            InputField order = Kit.Input("OrderInput", panel);
            InputField start = Kit.Input("StartInput", panel);
            InputField dir = Kit.Input("DirInput", panel);
            string[] languages = { "En", "Kr", "Ja", "De", "Fr", "Es", "Ru" };
            // Name-value pairs, two slots per language. For i = 1 ("Kr"), slot 2 holds "input_kr"
            // and slot 3 the NameKr field, so the seven languages fill 14 slots.
            object[] nameFields = new object[languages.Length * 2];
            for (int i = 0; i < languages.Length; i++)
            {
                nameFields[i * 2] = "input_" + languages[i].ToLowerInvariant();
                nameFields[i * 2 + 1] = Kit.Input("Name" + languages[i], panel);
            }

            GameObject adminObj = Kit.Obj("AdminManager");
            // Arguments alternate between a name string and the value meant for it. Renaming one
            // of AdminManager's fields therefore means changing its string here. The seven name
            // fields are not in this call; the loop below sets them.
            AdminManager admin = Kit.Add<AdminManager>(adminObj, "mainCamera", camera, "lineManagerObj", lineManager, "drawLineBtnObj", dot,
                "lineRendererObj", lineRenderer, "btnParentTransform", dots, "lineParentTransform", lines,
                "lineManagerOptionBtnObj", lineSetting, "lineManagerOptionBtnParentObj", Kit.Rect(lineList.gameObject),
                "bgImageSpriteRenderer", picture, "clearAnimationSpriteRenderer", clearAnimation,
                "addButtonNumberInputField", number, "currentStageKeyInPutField", key,
                "input_animationFrame", frame, "input_animationOrder", order, "input_animationStartNum", start, "input_animationDir", dir);
            // Walks the pairs two at a time, so the first call is Kit.Set(admin, "input_en", the
            // NameEn field), and the last sets "input_ru".
            for (int i = 0; i < nameFields.Length; i += 2) Kit.Set(admin, (string)nameFields[i], nameFields[i + 1]);

            // Each button is tied to an AdminManager method by that method's name, so these
            // strings follow AdminManager's methods, not the button names.
            Kit.Button("SaveButton", panel, admin, "SaveStageData");
            Kit.Button("LoadButton", panel, admin, "LoadStageData");
            Kit.Button("NewLineButton", panel, admin, "CreateNewLineManager");
            Kit.Button("AnimationTestButton", panel, admin, "AnimationTestRoutineStart");
            // Parented under the NumberInput field rather than the panel, beside the number it
            // checks.
            Kit.Button("NumberCheckButton", number.transform, admin, "ButtonNumberSetting");
            string[] sides = { "RightButton", "LeftButton", "UpButton", "DownButton" };
            // The loop index is the argument: RightButton passes 0, LeftButton 1, UpButton 2 and
            // DownButton 3. Reordering sides changes which value each button sends.
            for (int i = 0; i < sides.Length; i++) Kit.Button(sides[i], panel, admin, "ButtonPositionSetting", i);
        }

        // a dot: tagged DrawLineBtn, its collider and sprite, and the number (with its outline) in a text box beside it
        private static GameObject Dot()
        {
            GameObject go = Kit.Obj("Dot");
            // The same tag the Game scene's dot template carries.
            go.tag = "DrawLineBtn";
            BoxCollider collider = go.AddComponent<BoxCollider>();
            SpriteRenderer sprite = Kit.Add<SpriteRenderer>(go, "sprite", Kit.Art("dot"));
            // The text box sits 0.15 to the side of the dot, and both text meshes are its
            // children, so moving the box moves the number and its outline together.
            Transform box = Kit.Obj("TextBox", go.transform, 0.15f, 0f).transform;
            // The outline mesh is made before the text, so it is the box's first child.
            TextMesh outline = Kit.Obj("OutLineText", box).AddComponent<TextMesh>();
            TextMesh text = Kit.Obj("Text", box).AddComponent<TextMesh>();
            Kit.Add<DrawLineAdminBtn>(go, "myCollider", collider, "myText", text, "myOutLineText", outline, "myRenderer", sprite, "textBoxTransform", box);
            return go;
        }

        // a line's setting button: its colour, dot count, select / remove / recolour buttons (wired by the script) and hex field
        private static GameObject LineSetting()
        {
            // Kit.Ui gets no parent here, so the template sits under neither the canvas nor the
            // list that its copies fill.
            GameObject go = Kit.Ui("LineSetting");
            Image color = Kit.Image("LineColor", go.transform);
            Text count = Kit.Text("DotCount", go.transform);
            Button select = Kit.Button("SelectLineButton", go.transform);
            Button remove = Kit.Button("RemoveLineButton", go.transform);
            Button recolour = Kit.Button("ColorLineButton", go.transform);
            InputField hex = Kit.Input("LineColorInput", go.transform);
            // Field names are passed as they stand, including the capital in "SelectBtn". The
            // colour image, count text, buttons and hex field are children of the template, so
            // each copy carries its own set.
            Kit.Add<LineManagerSettingButton>(go, "SelectBtn", select, "removeBtn", remove, "changeColorBtn", recolour, "bgImg", color,
                "myNumText", count, "changeColorInputField", hex);
            return go;
        }
    }
}
