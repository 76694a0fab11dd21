// game:shaders/cloudvolumetric.fsh - the game's own placeholder, standing in for its cloud shader
#version 330 core
out vec4 outColor;
void main() { outColor = vec4(1.0); }
